/*
 * Describes a card-link data file by its size and its counts of door groups, single rights and
 * reservation rights.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    public interface ICardLinkDataFile
    {
        // ----- Properties -----
        int Size { get; }

        int NumberOfDoorGroups { get; }
        int NumberOfSingleRights { get; }
        int NumberOfReservationRights { get; }
    }
}
