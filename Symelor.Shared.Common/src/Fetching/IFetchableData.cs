/*
 * Interfaces for data that raises property-change notifications and exposes a FetchState. The
 * internal variants add a SetValue taking an object or a T, and the generic one adds a readable
 * and writable Value.
 */
namespace Symelor.Shared.Common.Fetching
{
    using System.ComponentModel;
    using System.Runtime.Serialization;

    using Processing;

    public interface IFetchableData : INotifyPropertyChanged
    {
        [DataMember]
        FetchState FetchState { get; }
    }

    public interface IFetchableDataInternal : IFetchableData
    {
        void SetValue(object data);
    }

    public interface IFetchableDataInternal<in T> : IFetchableData
    {
        void SetValue(T data);
    }

    public interface IFetchableData<T> : IFetchableData
    {
        T Value { get; set; }
    }
}
