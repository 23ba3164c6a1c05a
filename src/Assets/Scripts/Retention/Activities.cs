// RetentionManager.cs imports this namespace and uses nothing from it; this type only makes the namespace resolve.
namespace Activities
{
	static class ActivitiesNamespace { }
}
