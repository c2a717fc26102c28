/*
 * Separates the SetValue write path from the public IFetchableData view.
 */
namespace Symelor.Shared.Common.Fetching
{
	public interface IFetchableDataInternal<T>
	{
		void SetValue(T data);
	}
}
