/*
 * Loads a Spine atlas page from a path; unloads a texture given as object.
 */
using System;

namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		void Unload (Object texture);
	}
}
