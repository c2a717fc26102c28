/*
 * Queues one image write per non-empty byte array, numbered by its position in the list.
 */
using System.Collections.Generic;

using Symelor.Garlenor.PumoriController.Services.ImageResources.Commands;


namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public class WriteImagesTask : Task
    {
        public WriteImagesTask(List<byte[]> imageByteArrays)
        {
            if (imageByteArrays.Count > 0)
            {
                // Empty arrays are skipped but keep their number; for example, [a, empty, b]
                // writes images 0 and 2.
                for (ushort imageNumber = 0; imageNumber < imageByteArrays.Count; imageNumber++)
                {
                    if (imageByteArrays[imageNumber].Length > 0)
                        AddCommand(new WriteImageCommand(imageNumber, imageByteArrays[imageNumber]));
                }
                CalculateTotalSteps();
            }
        }
    }
}
