/*
 * Empty serializable class with no fields or behavior yet.
 */
using System;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Kta2
{
    [Serializable]
    public class Kta2
    {
    }
}
