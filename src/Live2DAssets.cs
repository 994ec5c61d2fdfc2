/*
 * Bundles the model, physics, motion and texture assets of one Live2D model; they are set once in
 * the constructor and exposed through read-only properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class Live2DAssets{
	TextAsset _moc;
	TextAsset _physics;
	List<TextAsset> _motions = new List<TextAsset>();
	List<Texture2D> _textures = new List<Texture2D>();

	public TextAsset moc{
		get{
			return _moc;
		}
	}

	public TextAsset physics{
		get{
			return _physics;
		}
	}
	public List<TextAsset> motions{
		get{
			return _motions;
		}
	}
	public List<Texture2D> textures{
		get{
			return _textures;
		}
	}
	/// <summary>
	/// Stores the given lists by reference, replacing the empty defaults, so a null argument leaves
	/// the property null and later changes made by the caller show through.
	/// </summary>
	public Live2DAssets(TextAsset moc, TextAsset physics, List<TextAsset> motions, List<Texture2D> textures){
		_moc = moc;
		_physics = physics;
		_motions = motions;
		_textures = textures;
	}
}
