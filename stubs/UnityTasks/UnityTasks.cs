// Stand-in of Unity.Tasks (the Task back-port shipped with Firebase/Parse): the game imports the
// namespace and calls nothing in it, so the namespace is all there is.
namespace Unity.Tasks
{
	static class TaskExtensions { }
}
