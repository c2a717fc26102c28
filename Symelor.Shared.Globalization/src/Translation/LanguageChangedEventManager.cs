/*
 * Weak-event manager that lets objects listen for language changes without the static
 * TranslationManager event keeping them alive. Listeners register against a source through
 * AddListener. When the first listener for a source attaches, WPF calls StartListening, which
 * hooks LanguageChangedExtended, and each raise is passed on through DeliverEvent.
 */
using System.Windows;
using System;
using Symelor.Shared.Common;

namespace Symelor.Shared.Globalization.Translation
{
    public class LanguageChangedEventManager : WeakEventManager
    {
		public static void AddListener(TranslationManager source, IWeakEventListener listener)
		{
			if (CurrentManager == null) return;
			CurrentManager.ProtectedAddListener(source, listener);
		}
		public static void RemoveListener(TranslationManager source, IWeakEventListener listener)
		{
			if (CurrentManager == null) return;
			CurrentManager.ProtectedRemoveListener(source, listener);
		}
		
		protected override void StartListening(object source)
		{
			TranslationManager dependencyPropertyChangeSource = (TranslationManager)source;
			// The event is static, so the subscription does not depend on which instance was
			// passed as source.
			TranslationManager.LanguageChangedExtended += OnLanguageChanged;
		}
		protected override void StopListening(object source)
		{
			TranslationManager dependencyPropertyChangeSource = (TranslationManager)source;
			TranslationManager.LanguageChangedExtended -= OnLanguageChanged;
		}
		
		private void OnLanguageChanged(object sender, EventArgs e)
		{
			DeliverEvent(sender, e);
		}
		
		/// <summary>
		/// Returns the manager registered for this type, creating and registering one on first use.
		/// Any exception yields null, which turns AddListener and RemoveListener into no-ops.
		/// </summary>
		private static LanguageChangedEventManager CurrentManager
		{
			get
			{
				try
				{
					Type managerType = typeof(LanguageChangedEventManager);
					LanguageChangedEventManager manager = GetCurrentManager(managerType) as LanguageChangedEventManager;
					if (manager == null)
					{
						manager = new LanguageChangedEventManager();
						SetCurrentManager(managerType, manager);
					}
					return manager;
				}
				catch { }
				return null;
			}
		}
	}
}
