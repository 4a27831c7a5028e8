using System;

namespace ImageGear.WPF
{
	/// <summary>
	/// Specifies default filter for VS.NET property grid which is hidden by default.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class ImGearFilterAttribute : System.Attribute
	{
		/// <summary>
		/// The value is stored but nothing shown here reads it.
		/// </summary>
		private string m_Filter;

		private ImGearFilterAttribute()
		{
		}

		/// <summary>
		/// Constructor. Accepts default tag name.
		/// </summary>
		public ImGearFilterAttribute(string filter)
		{
			m_Filter = filter;
		}
	}
}
