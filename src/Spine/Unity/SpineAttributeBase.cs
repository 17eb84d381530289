using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Base class for common SpineAttributes</summary>
	public abstract class SpineAttributeBase : PropertyAttribute {
		/// <summary>
		/// Both start as empty strings rather than null, so derived attributes can read them
		/// without a null check.
		/// </summary>
		public string dataField = string.Empty;
		public string startsWith = string.Empty;
	}

	/// <summary>
	/// Editor will display an "Atlas Region" dropdown with values sourced from the provided AtlasAsset. Field type must be string</summary>
	public class SpineAtlasRegion : PropertyAttribute {
		public string atlasAssetField;

		public SpineAtlasRegion (string atlasAssetField = "") {
			this.atlasAssetField = atlasAssetField;
		}
	}
}
