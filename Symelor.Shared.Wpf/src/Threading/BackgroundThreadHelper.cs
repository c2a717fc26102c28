/*
 * Runs delegates on BackgroundWorker threads, either fire-and-forget or while the calling
 * dispatcher thread waits in a nested message loop. In the waiting form, DoWork stores either the
 * value or the exception in a TaskResult. RunWorkerCompleted, raised back on the calling thread,
 * then ends the nested frame and returns the value or rethrows the exception.
 */
using System;
using System.Reflection;
using System.Windows.Threading;
using System.ComponentModel;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Wpf.Threading
{
    public class BackgroundThreadHelper
    {
        private class TaskResult
        {
            public Exception Exception { get; set; }

            public object Result { get; set; }
        }

        public static void ExecuteInBackgroundSynchronized( Action call ) {
          // Wraps the action in a Func that returns null, so the generic path does the work.
          ExecuteInBackgroundSynchronized<object>( () => { call(); return null; } );
        }

        public static T ExecuteInBackgroundSynchronized<T>( Func<T> call ){
            var result = default(T);
            var modalBlock = new DispatcherFrame();

            var worker = new BackgroundWorker();
            worker.DoWork += ( s, e ) =>
              {
                var taskResult = new TaskResult();
                // Catching here means e.Result always holds a TaskResult, even when call throws.
                try{
                  taskResult.Result = call();
                }catch( Exception exp ){
                  taskResult.Exception = exp;
                }
                e.Result = taskResult;
              };
            worker.RunWorkerCompleted += ( s, e ) =>
              {
                var taskResult = (TaskResult)e.Result;
                modalBlock.Continue = false;
                if( taskResult.Exception != null ) throw taskResult.Exception;;
                result = (T)taskResult.Result;
                modalBlock.Continue = false;
              };
            worker.RunWorkerAsync();
            // Blocks this method but keeps the dispatcher pumping messages until the completed
            // handler sets Continue to false.
            Dispatcher.PushFrame( modalBlock );
            return result;
        }

        public static void ExecuteInBackground(Action action)
        {
            // The catch covers only creating and starting the worker, while action runs later on a
            // pool thread outside it.
            try
            {

                var worker = new BackgroundWorker();
                worker.DoWork += (s, e) =>
                  {
                      action();
                  };
                worker.RunWorkerAsync();   

            }
            catch (Exception exc)
            {
                if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "Background handle faild :" + exc); }
            }
        }

    }
}
