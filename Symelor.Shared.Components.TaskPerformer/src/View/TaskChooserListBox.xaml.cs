/*
 * Code-behind for a list box that shows the controller's visible tasks grouped by translated group
 * name and opens the selected task's wizard on click, Return or Space. The view is rebuilt
 * whenever the controller reports a new VisibleTasks collection and refreshed on a language change
 * so the headers are translated again. SetUIAutomationNames walks the rendered visual tree for
 * ListBoxItem containers and names each after its task's TranslationKey, matching containers to
 * items by position.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Symelor.Shared.Components.TaskPerformer.Controller;
using Symelor.Shared.Components.TaskPerformer.Model;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Shared.Components.TaskPerformer.View
{
    public partial class TaskChooserListBox
    {
        #region TaskListView

        public System.ComponentModel.ICollectionView TaskListView { get; private set; }

        #endregion TaskListView

        /// <summary>
        /// Filled by TraverseVisualTree and read by SetUIAutomationNames; cleared at the start of
        /// each naming pass.
        /// </summary>
        private List<ListBoxItem> listBoxItems = new List<ListBoxItem>();

        public TaskChooserListBox()
        {
            InitializeComponent();

            // Refresh reruns the grouping, so TaskGroupValueConverter translates the headers in
            // the new language; the null check covers a change before LoadTasks has run.
            TranslationManager.LanguageChanged += delegate { if (TaskListView != null) TaskListView.Refresh(); };
            TaskController.Instance.PropertyChanged += OnPropertyChanged;

            // With the flag off, nothing shows until LoadTasks is called or a VisibleTasks change
            // arrives.
            if (TaskController.AutomaticallyDoFirstInitialisation)
            {
                LoadTasks();
            }
        }

        public void LoadTasks()
        {
            //*************************************
            // Create an view
            //*************************************
            TaskListView = CollectionViewSource.GetDefaultView(TaskController.Instance.VisibleTasks);
            // The default view is shared per source collection, so a reload with the same
            // collection already has the grouping; the check keeps it from being added twice.
            if (TaskListView.GroupDescriptions.Count == 0)
            {
                var groupDescription =
                    new PropertyGroupDescription { PropertyName = "GroupKey", Converter = new TaskGroupValueConverter() };
                TaskListView.GroupDescriptions.Add(groupDescription);
            }

            taskChooserListBox.ItemsSource = TaskListView;
        }

        public void SetUIAutomationNames()
        {
            try
            {
                listBoxItems.Clear();
                TraverseVisualTree(this); // populate the list

                if (listBoxItems.Count == 0)
                {
                    return;
                }

                var items = taskChooserListBox.ItemsSource;
                int i = 0;
                // The i-th item is paired with the i-th ListBoxItem found in depth-first order.
                foreach (var item in items)
                {
                    var taskItem = item as TaskItem;
                    listBoxItems[i].Name = taskItem.TranslationKey;
                    var border = VisualTreeHelper.GetChild(listBoxItems[i], 0) as Border;
                    if (border != null)
                    {
                        border.Name = taskItem.TranslationKey;
                    }
                    ++i;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and only when logging is on; names set before the
                // failure stay.
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), ex);
                }
            }
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("VisibleTasks"))
            {
                LoadTasks();
            }
        }

        #region Show the Wizard

        private void ShowWizard()
        {
            // With nothing selected, including after OnListBoxMouseDown cleared the selection, no
            // wizard opens.
            if (taskChooserListBox.SelectedItem != null)
            {
                Cursor = Cursors.Wait;
                var taskItem = taskChooserListBox.SelectedItem as TaskItem;
                if (taskItem != null)
                {
                    taskItem.ShowWizard(Application.Current.MainWindow);
                }
                Cursor = Cursors.Arrow;
            }
        }

        private void TraverseVisualTree(DependencyObject parent)
        {
            // Pre-order, depth-first walk that also descends into each ListBoxItem, so a
            // ListBoxItem anywhere under this control is collected.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var childDependencyObject = VisualTreeHelper.GetChild(parent, i);
                if (childDependencyObject is ListBoxItem) listBoxItems.Add(childDependencyObject as ListBoxItem);
                TraverseVisualTree(childDependencyObject);
            }
        }

        #endregion Show the Wizard

        #region OnListBoxItemMouseLeftButtonUp - EVENT

        private void OnListBoxItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowWizard();
        }

        #endregion OnListBoxItemMouseLeftButtonUp - EVENT

        #region OnListBoxKeyDown - EVENT

        private void OnListBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return and Space act like a click; other keys are left unhandled.
                case Key.Return:
                case Key.Space:
                    ShowWizard();
                    break;
            }
        }

        #endregion OnListBoxKeyDown - EVENT

        #region OnListBoxMouseDown - EVENT

        private void OnListBoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            taskChooserListBox.SelectedItem = null;
        }

        #endregion OnListBoxMouseDown - EVENT
    }
}
