/*
 * Holds one key's translation and keeps it current: the constructor subscribes to language changes
 * and loads the first translation, and each change re-translates the key through Value, which
 * notifies bound targets via PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Shared.Globalization.Translation
{
    public class TranslationData : IWeakEventListener, INotifyPropertyChanged
    {
        readonly string _key;
        object _value;

        public TranslationData(string key)
        {
            _key = key;
            // The weak event pattern keeps the translation manager from holding this object alive.
            LanguageChangedEventManager.AddListener(TranslationManager.Instance, this);
            _value = TranslationManager.Translate(key);
            GC.SuppressFinalize(true);
        }

        public object Value
        {
            get => _value;
            private set => PropertyChanged.ChangeAndNotify(ref _value, value, this, "Value");
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Events from any other manager are reported as unhandled.
            if (managerType == typeof(LanguageChangedEventManager))
            {
                OnLanguageChanged();
                return true;
            }
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnLanguageChanged()
        {
            // Translates the stored key again for the newly selected language.
            Value = TranslationManager.Translate(_key);
        }
    }
}
