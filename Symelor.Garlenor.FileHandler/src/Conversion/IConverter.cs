using Symelor.Garlenor.DTO.Validation;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    ///     Internal interface of GARLENOR conversion components.
    /// </summary>
    /// <typeparam name="T">The object type to convert. Must be a "reachable" type for the serialization mechanism.</typeparam>
    internal interface IConverter<T>
    {
        /// <summary>
        ///     The tag identifier of the related <see cref="Block" />.
        /// </summary>
        string TagIdentifier { get; }

        /// <summary>
        ///     Gets the custom <see cref="Block" />-ordering information. Tags are written into a GARLENOR file based on this value.
        /// </summary>
        int SequenceIndex { get; }

        /// <summary>
        ///     Transforms a <see cref="Block" /> into an object.
        /// </summary>
        /// <param name="block">The <see cref="Block" /> containing the information.</param>
        /// <param name="obj">The target object.</param>
        /// <param name="validationResult">
        ///     The validation result. Should be filled with validation notifications during
        ///     conversion.
        /// </param>
        /// <exception cref="GarlenorException">An error in the GARLENOR structure is detected while evaluating the block data.</exception>
        void ToObject(Block block, T obj, ref ValidationResult validationResult);

        /// <summary>
        ///     Transforms an object into a <see cref="Block" />.
        /// </summary>
        /// <param name="obj">The source object.</param>
        /// <param name="block">The resulting <see cref="Block" />.</param>
        void ToBlock(T obj, Block block);
    }
}
