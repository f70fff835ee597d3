using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	/// <summary>
	/// Image whose stencil test is inverted, so it draws only where a mask has not written, cutting
	/// a hole.
	/// </summary>
	public class DfWindow_CutoutMaskUI : Image
  {
		public override Material materialForRendering
		{
			get 
			{
        // Makes a new material on every get so the base material stays unchanged.
        Material material = new Material(base.materialForRendering);

				material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);

				return material;
			}
		}
  }
}
