/*
 * Runs a command named by a string with an argument array and returns a bool.
 */
namespace A
{
	internal interface ICommandHandler
	{
		bool Execute(string command, object[] arguments);
	}
}
