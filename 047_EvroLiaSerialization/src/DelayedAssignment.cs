/*
 * Holds one reference assignment that XmlReader queues until CatchUpDelayedAssignments replays it
 * through Descriptor.Assign.
 */
namespace EvroLia.Serialization
{
	internal struct DelayedAssignment
	{
		public IXmlDescriptor Descriptor;
		public object Instance;
		public string XmlValue;

		public DelayedAssignment(IXmlDescriptor descriptor, object instance, string xmlValue)
		{
			Descriptor = descriptor;
			Instance = instance;
			XmlValue = xmlValue;
		}
	}
}
