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
		private Material _baseMaterial;
		private Material _material;

		public override Material materialForRendering
		{
			get 
			{
				// A copy, so the base material stays unchanged. It is kept and made anew (the old one
				// destroyed) only when the base material changes, so reads do not pile up materials.
				Material baseMaterial = base.materialForRendering;
				if (null == _material || _baseMaterial != baseMaterial)
				{
					if (null != _material) Destroy(_material);
					_baseMaterial = baseMaterial;
					_material = new Material(_baseMaterial);
					_material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
				}

				return _material;
			}
		}
  }
}
