// Stand-in for Spine's AtlasPage: a texture page of an atlas, as TextureLoader receives it.
using System;

namespace Spine
{
	public class AtlasPage
	{
		public string name;
		public int width, height;
	}
}
