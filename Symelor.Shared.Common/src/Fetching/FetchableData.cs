/*
 * Holds a lazily fetched value together with its load state, and raises property change
 * notifications for both. Reading Value while the state is not available marks it Loading and
 * raises LoadRequested. A loader then supplies the data through SetValue.
 */
using System;
using System.ComponentModel;

using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Processing;

namespace Symelor.Shared.Common.Fetching
{
	public class FetchableData<T> : IFetchableData<T>, IFetchableDataInternal<T>
	{
	    public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler LoadRequested;

		public FetchableData()
		{
		    _currentData = default(T);
		    _fetchState = FetchState.NotLoaded;
        }

		public T Value
		{
			get
			{
				if (!FetchState.IsAvailable())
				{
					FetchState = FetchState.Loading;
					FireLoadRequestedEvent();
				}
				// Reads never wait for the load. They return the current field, which is
				// default(T) until SetValue runs.
				return _currentData;
			}
			set { PropertyChanged.ChangeAndNotify(ref _currentData, value, this, "Value"); }
		}

	    public FetchState FetchState
		{
			get { return _fetchState; }
			protected set { PropertyChanged.ChangeAndNotify(ref _fetchState, value, this, "FetchState"); }
		}

		private void FireLoadRequestedEvent()
		{
		    if (LoadRequested != null) LoadRequested(this, EventArgs.Empty);
		}

		public void Reset()
		{
		    // Writes the field directly, so the only Value notification is the explicit one below,
		    // raised after the state change.
		    _currentData = default(T);
		    FetchState = FetchState.NotLoaded;
            PropertyChanged.Notify(this, "Value");
        }

		public void SetValue(T data)
		{
		    _currentData = data;
            FetchState = FetchState.Loaded;
            PropertyChanged.Notify(this, "Value");
        }

		private FetchState _fetchState;
		private T _currentData;
	}
}
