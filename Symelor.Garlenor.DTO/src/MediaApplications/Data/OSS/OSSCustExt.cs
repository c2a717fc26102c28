/*
 * Handles the customer extension block of the OSS layout: a two-byte size header, high byte first,
 * followed by the serialized CustomerExtensionCollection. Serialize writes the header from
 * CustomerExtensionSize as the caller set it, not from the entries' byte count. TryDeserialize
 * reads that header and copies the size-minus-two payload bytes. It passes them to
 * CustomerExtensionCollection.TryDeserialize and stores the result on the given OSS. GetInfoText
 * turns the entries into a report table.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using Symelor.Garlenor.DTO.MediaApplications.Data.OSS.Exceptions;
using Symelor.Garlenor.DTO.Utility;
using System;
using System.Collections.Generic;
using System.Text;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    [Serializable]
    public class OSSCustExt
    {
         private CustomerExtensionCollection _CustomerExtensionInternal;

         public int CustomerExtensionCount
         {
             get { return this._CustomerExtensionInternal.Count; }
         }

         public CustomerExtensionCollection CumstomerExtension
         {
             get { return this._CustomerExtensionInternal; }
         }

         public byte[] ReadByteArray { get; set; }

         public OSSCustExt()
         {
             this._CustomerExtensionInternal = new CustomerExtensionCollection();
         }

         public UInt16 CustomerExtensionSize { get; set; }

         public byte[] Serialize()
         {
             List<byte> byteArray;
             
             // The high byte comes first and the cast keeps only the low eight bits, so a size of
             // 300 is written as 1 then 44.
             byteArray = new List<byte>{(Byte)(this.CustomerExtensionSize / 256), (Byte)(this.CustomerExtensionSize)};
             byteArray.AddRange(this.CumstomerExtension.Serialize());
             
             return byteArray.ToArray();
         }

        /// <summary>
        /// Builds a default OSS only to carry the result of TryDeserialize and returns its
        /// extension part. Any result other than OK becomes an OSSDeserializeException.
        /// </summary>
        public static OSSCustExt Deserialize(byte[] byteArray, int maxBlacklist)
        {
            OSS oSS = new OSS();
            oSS.oSSInfo.MaxBlacklistNumber = maxBlacklist;

            DeserializeInfo deserialize = TryDeserialize(byteArray, ref oSS);

            if (deserialize == DeserializeInfo.OK)
                return oSS.oSSCustExt;
            else
                throw new OSSDeserializeException(deserialize);
        }

        public static DeserializeInfo TryDeserialize(byte[] byteArray, ref OSS oSS)
        {
            // Replaces any earlier extension on oSS before the input is checked, so even a failing
            // call leaves a fresh, empty extension object there.
            oSS.oSSCustExt = new OSSCustExt();

            if (byteArray == null || byteArray.Length < 2)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            // The size includes the two header bytes themselves: the bytes 0x00 0x05 give a size
            // of 5, which leaves three payload bytes.
            oSS.oSSCustExt.CustomerExtensionSize = (UInt16)((byteArray[0] * 256) + (byteArray[1]));

            // Checks the declared size against the array so that the copy below never reads past
            // its end.
            if (byteArray.Length < oSS.oSSCustExt.CustomerExtensionSize)
            {
                return DeserializeInfo.InvalidDataStructure;
            }

            DeserializeInfo deserializeInfo = DeserializeInfo.OK;

            // A size of 2 or less means there is no payload, so the collection stays empty and OK
            // is returned.
            if (oSS.oSSCustExt.CustomerExtensionSize > 2)
            {
                CustomerExtensionCollection tmpCustomerExtensionList = new CustomerExtensionCollection();
                byte[] tmpByteArray = new byte[oSS.oSSCustExt.CustomerExtensionSize - 2];

                Array.Copy(byteArray, 2, tmpByteArray, 0, oSS.oSSCustExt.CustomerExtensionSize - 2);

                deserializeInfo = CustomerExtensionCollection.TryDeserialize(tmpByteArray, out tmpCustomerExtensionList);

                // Assigned whatever the parse result, so the caller gets the list the collection
                // parser produced together with its status code.
                oSS.oSSCustExt._CustomerExtensionInternal = tmpCustomerExtensionList;
            }

            return deserializeInfo;
        }


         /// <summary>
        /// Get the info text for OSSCustomerExtensions.
        /// </summary>
        /// <param name="text">Report text.</param>
        public void GetInfoText(StringBuilder text)
        {
            List<Object> custExtensionList = new List<object>();

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** Customer Extensions ***");
            InfoBuilder.AddInfoLine(text, "---------------------------");

            foreach (Object obj in this.CumstomerExtension)
            {
                custExtensionList.Add(obj);
            }
            AddCustomerExtension(text, custExtensionList);
        }


        /// <summary>
        /// Adds the customer extension to the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="custExtensionsList">The customer extension list.</param>
        private void AddCustomerExtension(StringBuilder text, List<object> custExtensionsList)
        {
            int i = 0;
            InfoBuilder.AddInfoLine(text, "Customer Extensions size : " + CustomerExtensionSize.ToString());

            foreach (object entry in custExtensionsList)
            {
                // Repeats the column header before every twentieth entry: with 45 entries it
                // appears before entries 0, 20 and 40.
                if (i % 20 == 0)
                {
                    InfoBuilder.AddInfoLine(text, "  Tag   | Length | Value");
                }
                InfoBuilder.AddInfoLine(text, "  " + entry.ToString());
                i++;
            }
        }
    }
}
