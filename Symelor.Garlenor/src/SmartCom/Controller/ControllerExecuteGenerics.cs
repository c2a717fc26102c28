namespace Symelor.Garlenor.SmartCom.Controller
{
    using Symelor.Garlenor.DTO;
    using Symelor.Garlenor.DTO.Programmer.EventArguments;
    using Symelor.Garlenor.FileHandler;
    using Symelor.Garlenor.SmartCom.Control;
    using Symelor.Garlenor.SmartCom.Data;
    using System;

    #region delegates

    /// <summary>
    /// Delegate type as single-parameter replacement for a usual function with multiple params.
    /// </summary>
    public delegate void FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs>(TContext context, EventHandler<TExecutedEventArgs> executedHandler, EventHandler<TExecutingEventArgs> executingHandler)
        where TContext : ContextBase
        where TExecutedEventArgs : ExecutedEventArgs, new()
        where TExecutingEventArgs : ExecutingEventArgs, new();
    #endregion
}
