using System;

using System.Text;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
	/// <summary>
	/// Represents one actuator special tags file containing different data.
	/// </summary>
	/// <remarks>
	/// <para>
	/// One actuator might have application-dependent data
	/// This actuator management data is depending
	/// on the running application and therefore not generic different block types available;
	/// </para>
	/// <para>
	/// It is recommended to create only new instance on this class by using <see cref="StandardActuatorFactory.CreateNewSpecialTags()" />.
	/// </para>
	/// </remarks>
	/// <seealso cref="StandardActuatorFactory.CreateNewSpecialTags()"/>
	/// <seealso cref="ActuatorApplicationBlock"/>
	/// <seealso cref="ActuatorFabricationBlock"/>
	/// <seealso cref="ActuatorApplicationByte"/>
	[Serializable]
	[PD1460Compatible]
	public class ActuatorSpecialTags : IStringBuilderAppendable
	{
		/// <summary>
		/// All three lists are created empty by the parameterless constructor, but the setters
		/// accept null. The hash and copy code allow null; Append does not.
		/// </summary>
		private List<ActuatorApplicationBlock> _ApplicationData;

		private List<ActuatorFabricationBlock> _FabricationData;

		private List<ActuatorApplicationByte> _ApplicationBytes;

		[PD1460Compatible]
		public List<ActuatorApplicationBlock> ApplicationData
		{
			get
			{
				return _ApplicationData;
			}
			set
			{
				_ApplicationData = value;
			}
		}

		[PD1460Compatible]
		public List<ActuatorFabricationBlock> FabricationData
		{
			get
			{
				return _FabricationData;
			}
			set
			{
				_FabricationData = value;
			}
		}

		[PD1460Compatible]
		public List<ActuatorApplicationByte> ApplicationBytes
		{
			get
			{
				return _ApplicationBytes;
			}
			set
			{
				_ApplicationBytes = value;
			}
		}

        /// <summary>
        /// Initializes object.
        /// </summary>
        /// <remarks>
        /// Needed for every actuator configuration. Use <see cref="StandardActuatorFactory.CreateNewSpecialTags()"/> to initialize the object, as required resources are allocated.
        /// </remarks>
		public ActuatorSpecialTags()
		{
			ApplicationData = new List<ActuatorApplicationBlock>();
			FabricationData = new List<ActuatorFabricationBlock>();
			ApplicationBytes = new List<ActuatorApplicationByte>();
		}

        /// <summary>
        /// Initializes object as deep copy of passed reference object.
        /// </summary>
        /// <remarks>
        /// Needed for every actuator configuration. Use <see cref="StandardActuatorFactory.CreateNewSpecialTags()"/> to initialize the object, as required resources are allocated.
        /// </remarks>
		public ActuatorSpecialTags(ActuatorSpecialTags reference)
			: this()
		{
			// Each element is copied through its own copy constructor, so the new object shares no
			// list or block with the reference. Null lists in the reference stay empty here, and a
			// null reference throws.
			if (reference.ApplicationData != null)
			{
				foreach (ActuatorApplicationBlock block in reference.ApplicationData)
				{
					ApplicationData.Add(new ActuatorApplicationBlock(block));
				}
			}
			if (reference.FabricationData != null)
			{
				foreach (ActuatorFabricationBlock fabrication in reference.FabricationData)
				{
					FabricationData.Add(new ActuatorFabricationBlock(fabrication));
				}
			}
			if (reference.ApplicationBytes != null)
			{
				foreach (ActuatorApplicationByte byteObject in reference.ApplicationBytes)
				{
					ApplicationBytes.Add(new ActuatorApplicationByte(byteObject));
				}
			}
		}

        /// <summary>
        /// Gets unique hash code of current object. May be used for equality comparison.
        /// </summary>
        /// <value>
        /// Current object's hash code.
        /// </value>
		public int CurrentHash
		{
			get
			{
                // Combines the hashes in order using hash = hash * 31 + item, with unchecked
                // wrap-around. Reordering items changes the result, and empty or null lists add
                // nothing, so an object with all lists null hashes like one with all lists empty.
                // Equal hashes do not prove equal content.
                int runningHash = 0;
				if (ApplicationData != null)
				{
					foreach (ActuatorApplicationBlock block in ApplicationData)
					{
                        runningHash = unchecked(runningHash * 31 + block.CurrentHash);
					}
				}
				if (FabricationData != null)
				{
					foreach (ActuatorFabricationBlock fabrication in FabricationData)
					{
                        runningHash = unchecked(runningHash * 31 + fabrication.CurrentHash);
					}
				}
				if (ApplicationBytes != null)
				{
					foreach (ActuatorApplicationByte byteObject in ApplicationBytes)
					{
                        runningHash = unchecked(runningHash * 31 + byteObject.CurrentHash);
					}
				}
                return runningHash;
			}
		}

        /// <summary>
        /// Returns a string containing all special tags.
        /// </summary>
        /// <returns>String containing complete Special Tags Configuration.</returns>
		public StringBuilder Append(StringBuilder text)
		{
		    // Expects all three lists to be non-null; a null list throws when its Count is read.
		    List<ActuatorApplicationBlock> aBlocks = ApplicationData;
		    InfoBuilder.AddInfoLine(text, "Number of Application Data Blocks: {0}", aBlocks.Count);
		    foreach (ActuatorApplicationBlock cActuatorApplicationBlock in aBlocks)
		    {
		        cActuatorApplicationBlock.Append(text);
		    }

		    List<ActuatorFabricationBlock> fBlocks = FabricationData;
		    InfoBuilder.AddInfoEmptyLine(text);
		    InfoBuilder.AddInfoLine(text, "Number of Fabrication Data Blocks: {0}", fBlocks.Count);
		    foreach (ActuatorFabricationBlock cActuatorFabricationBlock in fBlocks)
		    {
		        cActuatorFabricationBlock.Append(text);
		    }

		    List<ActuatorApplicationByte> applicationBytes = ApplicationBytes;
		    InfoBuilder.AddInfoEmptyLine(text);
		    InfoBuilder.AddInfoLine(text, "Number of Masked Application Bytes: {0}", applicationBytes.Count);
		    foreach (ActuatorApplicationByte cActuatorApplicationByte in applicationBytes)
		    {
		        cActuatorApplicationByte.Append(text);
		    }

            return text;
		}
	}
}
