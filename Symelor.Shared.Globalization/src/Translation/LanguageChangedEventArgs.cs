/*
 * Empty EventArgs subclass that carries no data about the change.
 */
using System;

namespace Symelor.Shared.Globalization.Translation
{
    public class LanguageChangedEventArgs : EventArgs
    { }
}
