using System;
using ZalvaRel.Configuration;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Details types of event logs.
	/// </summary>
	public class EventDetailsEnumTypes
	{
		private readonly TypeMaker? typeMaker;

		/// <summary>
		/// Constructs.
		/// </summary>
		public EventDetailsEnumTypes(TypeMaker? typeMaker)
		{
			this.typeMaker = typeMaker;
		}
		/// <summary>
		/// Fuse.
		/// </summary>
		public Type? FuseType
		{
			get { return FindType(@"Fuse"); }
		}
		/// <summary>
		/// Tamper.
		/// </summary>
		public Type? TamperType
		{
			get { return FindType(@"Tamper"); }
		}
		/// <summary>
		/// Siren.
		/// </summary>
		public Type? SirenType
		{
			get { return FindType(@"Siren"); }
		}
		/// <summary>
		/// PictureSource.
		/// </summary>
		public Type? PictureSourceType
		{
			get { return FindType(@"PictureSource"); }
		}
		/// <summary>
		/// CameraMode.
		/// </summary>
		public Type? CameraMode
		{
			get { return FindType(@"CameraMode"); }
		}
		private Type? FindType(string typeName)
		{
			// With no type maker every lookup returns null, and callers then fall back to raw
			// numbers.
			return (this.typeMaker != null) ? this.typeMaker.GetDefType(typeName) : null;
		}
	}
}
