namespace Symelor.Shared.Common.Modifications
{
    using System;
    using System.Collections.Generic;

    public interface IModificationManager
    {
        /// <summary>
        /// Event that is executed after do, undo or redo register or destroys modifications.
        /// </summary>
        event EventHandler ModificationStepsChanged;

        /// <summary>
        /// Dispose the returned object to end the composite; changes recorded meanwhile form one
        /// step under the description.
        /// </summary>
        IDisposable RecordCompositeModification(string description);

        /// <summary>
        /// Does the specified modification and marks document as dirty.
        /// </summary>
        /// <param name="modification">The modification.</param>
        void Execute(IModification modification);

        /// <summary>
        /// Adds the and does specified modification and marks document as dirty.
        /// </summary>
        /// <param name="modification">The modification.</param>
        void Add(IModification modification);

        /// <summary>
        /// Redo one modification
        /// </summary>
        void Redo();

        /// <summary>
        /// Undo last modification
        /// </summary>
        void Undo();

        /// <summary>
        /// Undo multiple actions for given
        /// </summary>
        /// <param name="modification">Modification up to which to undo all modifications</param>
        void UndoMultiple(IModification modification);
        
        /// <summary>
        /// Redo multiple actions for given
        /// </summary>
        /// <param name="modification">Modification up to which to redo all modifications</param>
        void RedoMultiple(IModification modification);

        /// <summary>
        /// Removes both undo and redo history.
        /// </summary>
        void ClearAllModifications();
        /// <summary>
        /// Removes only pending redo steps.
        /// </summary>
        void ClearRedoModification();

        bool CanUndo { get; }
        bool CanRedo { get; }
        IEnumerable<IModification> UndoSteps { get; }
        IEnumerable<IModification> RedoSteps { get; }
        /// <summary>
        /// Removes the newest undo step without reverting it.
        /// </summary>
        void DeleteLastUndoStep();
    }

    /// <summary>
    /// Whether a document has changes since it was last saved or loaded.
    /// </summary>
    public enum ModificationState
    {
        Unchanged = 0,
        Modified = 1
    }
}
