/*
 * A unit of controller work. It builds a Task, offers an optional executing handler for progress,
 * and passes the finished Task to the executed handler.
 */
namespace Symelor.Garlenor.SmartCom.Controller
{
	using Symelor.Garlenor.DTO;
	using Symelor.Garlenor.DTO.Programmer.EventArguments;
	using System.Threading.Tasks;
	using Symelor.Garlenor.FileHandler;

	internal interface ITask
	{
		Task CreateTask();
		
		bool HasExecutingHandler { get; }

		void InvokeExecutingHandler(ExecutingEventArgs eventArgs);

		void InvokeExecutedHandler(Task task);
	}
}
