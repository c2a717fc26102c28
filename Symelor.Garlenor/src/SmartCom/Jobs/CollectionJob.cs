/*
 * Keeps an ordered list of Job objects on top of CollectionBase's InnerList, adding typed add,
 * remove, lookup and copy members plus insertion right after a given job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Symelor.Shared.Drivers;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.Kabafile;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    internal class CollectionJob : CollectionBase
    {
        public CollectionJob()
        {
        }

        public CollectionJob(Int32 capacity) : this()
        {
            // Only pre-sizes the list; Count stays zero.
            InnerList.Capacity = capacity;
        }

        public void Add(Job job)
        {
            InnerList.Add(job);
        }

        /// <summary>
        /// Puts job directly after jobBefore, which is found by InnerList's equality search; if
        /// jobBefore is absent the job is appended. For [A, B, C], InsertAfter(X, A) gives [A, X,
        /// B, C].
        /// </summary>
        public void InsertAfter(Job job, Job jobBefore)
        {
            if (InnerList.Contains(jobBefore))
            {
                Int32 indexBefore = InnerList.IndexOf(jobBefore);
                InnerList.Insert(indexBefore + 1, job);
            }
            else
            {
                InnerList.Add(job);
            }
        }

        public void Remove(Job job)
        {
            InnerList.Remove(job);
        }

        public Job this[Int32 index]
        {
            get { return ((Job)(InnerList[index])); }
            set { InnerList[index] = value; }
        }

        public void CopyTo(Job[] jobs, Int32 startIndex)
        {
            InnerList.CopyTo(jobs, startIndex);
        }

        public bool Contains(Job job)
        {
            return InnerList.Contains(job);
        }
    }
}
