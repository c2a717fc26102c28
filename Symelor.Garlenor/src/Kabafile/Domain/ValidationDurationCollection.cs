using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// Describes a collection of validation durations without handling the
	/// name convention, sort and search methods
	/// </summary>
	/// <remarks>
	/// It is inherited from CollectionBase.
	/// </remarks>
	public class ValidationDurationCollection : CollectionBase
	{
		// ---------------------------------------------------------------------
		// C O N S T R U C T O R S 
		// ---------------------------------------------------------------------

		/// <summary>
		/// Constructor, creates a new ValidationDurationCollection instance.
		/// </summary>
		public ValidationDurationCollection()
		{
		}

		/// <summary>
		/// Constructor, creates a new ValidationDurationCollection 
		/// instance with initial capacity.
		/// </summary>
		/// <param name="capacity">The initial capacity of the validation duration collection.</param>
		public ValidationDurationCollection(int capacity)
		{
			// Capacity only reserves room; Count stays zero.
			InnerList.Capacity = capacity;
		}

		// ---------------------------------------------------------------------
		// P U B L I C   M E T H O D S 
		// ---------------------------------------------------------------------

		/// <summary>
		/// Adds a validation duration to the collection (even if it already exists).
		/// Note that no sorting is applied.
		/// </summary>
		/// <param name="validationDuration">The validation duration to add.</param>
		public void Add(ValidationDuration validationDuration)
		{
			//remove if it already exists
			Remove(validationDuration.Index);

			//add it
			InnerList.Add(validationDuration);
		}

		/// <summary>
		/// Removes a validation duration from the colelction.
		/// </summary>
		/// <param name="validationDuration">The validation duration to remove.</param>
		public void Remove(ValidationDuration validationDuration)
		{
			//remove it
			InnerList.Remove(validationDuration);
		}
		/// <summary>
		/// Removes a validation duration from the collection based on index.
		/// </summary>
		/// <param name="index">The index of the validation duration.</param>
		public void Remove(byte index)
		{
			//find validation duration
			ValidationDuration toRemove = null;
			// Add calls this with the new item's Index, so a later duration replaces an earlier
			// one with the same Index and moves to the end of the list.
			foreach (ValidationDuration testValidationDuration in this.InnerList)
			{
				if (testValidationDuration.Index == index)
				{
					toRemove = testValidationDuration;
					// Only the first match is removed; Add never leaves more than one.
					break;
				}
			}

			//if found remove it
			if (toRemove != null)
			{
				// toRemove is statically a ValidationDuration, so this resolves to the object
				// overload, not to Remove(byte), and no recursion happens.
				Remove(toRemove);
			}
		}

		/// <summary>
		/// Access is by list position, not by Index; the setter skips the replacement rule of Add.
		/// </summary>
		public ValidationDuration this[int index]
		{
			get
			{
				return (ValidationDuration)InnerList[index];
			}
			set
			{
				InnerList[index] = value;
			}
		}
		/// <summary>
		/// Copies the entire validation duration
		/// collection to an System.Array instance, starting at the 
		/// specified index of the target array.
		/// </summary>
		/// <param name="validationDurations">The target array.</param>
		/// <param name="startIndex">The start index.</param>
		public void CopyTo(ValidationDuration[] validationDurations, int startIndex)
		{
			InnerList.CopyTo(validationDurations, startIndex);
		}

		/// <summary>
		/// Searches the collection to determine if a validation duration
		/// already exisits.
		/// </summary>
		/// <param name="validationDuration">The validation duration to search for.</param>
		/// <returns>True if contained.</returns>
		public bool Contains(ValidationDuration validationDuration)
		{
			return InnerList.Contains(validationDuration);
		}

		/// <summary>
		/// Searches the collection to determine if a validation duration
		/// already exisits with the specified index.
		/// </summary>
		/// <param name="index">The index to search for.</param>
		/// <returns>True if contained.</returns>
		public bool Contains(int index)
		{
			foreach (ValidationDuration validationDuration in this.InnerList)
			{
				// index is an int while Index is a byte-sized key, so values outside 0..255 never
				// match.
				if (validationDuration.Index == index)
				{
					return true;
				}
			}
			return false;
		}

		#region Handles the Search and Sort methods -----------------

		/// <summary>
		/// Sort the collection (do not use in this context).
		/// </summary>
		public void Sort()
		{
			// Sort() relies on the items' own IComparable implementation.
			InnerList.Sort();
		}

		/// <summary>
		/// Sort the collection using a specific comparer (do not use in this context).
		/// </summary>
		/// <param name="comparer">The comparer to use.</param>
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		/// <summary>
		/// Sort the collection using a specific comparer (do not use in this context).
		/// </summary>
		/// <param name="index">The start index.</param>
		/// <param name="count">The stop index.</param>
		/// <param name="comparer">The comparer used.</param>
		public void Sort(int index, int count, IComparer comparer)
		{
			InnerList.Sort(index, count, comparer);
		}

		#endregion

	} // --- End of class ValidationDurationCollection ---
} // --- End of namespace ---
