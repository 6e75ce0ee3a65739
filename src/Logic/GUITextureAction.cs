using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "GUI Texture")]
	[Inspector.AdvancedInspector]
	public class GUITextureAction : LogicAction
	{
		[SerializeField]
		Localization.TextureID texture;
		[SerializeField]
		Rect position = new Rect(0,0,0,0);
		[SerializeField]
		Color color = Color.white;
		[SerializeField]
		ScaleMode scaleMode = ScaleMode.ScaleAndCrop;
		[SerializeField]	
		bool alphaBlend = true;
		[SerializeField]	
		float imageAspect = 1f;

		[Inspector.Inspect]
		public Localization.TextureID Texture 
		{
			get 
			{ 
				return texture; 
			}
			set 
			{ 
				texture = value; 
			}
		}

		[Inspector.Inspect]
		public Rect Position 
		{
			get 
			{ 
				return position; 
			}
			set 
			{ 
				position = value; 
			}
		}

		[Inspector.Inspect]
		public Color Color 
		{
			get 
			{ 
				return color; 
			}
			set 
			{ 
				color = value; 
			}
		}

		[Inspector.Inspect]
		public ScaleMode ScaleMode 
		{
			get 
			{ 
				return scaleMode; 
			}
			set 
			{ 
				scaleMode = value; 
			}
		}

		[Inspector.Inspect]
		public bool AlphaBlend 
		{
			get 
			{ 
				return alphaBlend; 
			}
			set 
			{ 
				alphaBlend = value; 
			}
		}

		/// <summary>
		/// The width/height ratio of the image to display. When using ScaleMode.ScaleAndCrop and the
		/// aspect you pass in is 0, the aspect of the texture displayed will be preserved. Pass in
		/// >0 to specify an alternative aspect.
		/// </summary>
		[Inspector.Inspect]
		public float ImageAspect 
		{
			get 
			{ 
				return imageAspect; 
			}
			set 
			{ 
				imageAspect = value; 
			}
		}





		public override bool Play()
		{
			return false;
		}
		
		public override void Draw()
		{
			base.Draw();
			if (texture == null)
				return;
			
			Color oldColor = GUI.color;
			GUI.color = Color;
			GUI.DrawTexture(position, texture, scaleMode, alphaBlend, imageAspect);
			GUI.color = oldColor;
		}
	}
}
