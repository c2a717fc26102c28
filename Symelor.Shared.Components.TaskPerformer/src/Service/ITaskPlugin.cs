/*
 * Contracts that the task controller imports with ImportMany: a shared base with identity,
 * ordering, grouping, display, clean-up and function members, plus one variant that runs directly
 * through Run and one that supplies a wizard type.
 */
using System;
using System.Windows.Media;

namespace Symelor.Shared.Components.TaskPerformer.Service
{
    public interface ITaskBasePlugin
    {
        string Key { get; }
        int SortNumber { get; }
        string GroupKey { get; }
        string GroupKeyTranslationKey { get; }
        ImageSource Image { get; }
        string DefaultName { get; }
        string TranslationKey { get; }
        string PluginVersion { get; }
        object Tag { get; }

        void CleanUp();
        object Function(params object[] parameters);        
    }

    public interface ITaskPlugin : ITaskBasePlugin
    {
        void Run();
    }

    public interface ITaskWizardPlugin : ITaskBasePlugin
    {
        Type WizardType { get; }
    }
}
