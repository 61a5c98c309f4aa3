/*
 * Waits for the marketplace load to finish, then, if the feed named a background, builds every
 * listed tk2d sprite from the cached background texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetsCore {
public class MarketplaceControl : MonoBehaviour {

	[SerializeField]
	private List<tk2dSpriteFromTexture> _background;

	void Start () {	
		StartCoroutine(DoStart());
	}
		
	private IEnumerator DoStart(){
		while(!Marketplace.IsLoad) yield return new WaitForSeconds(0.1f);
		if(Marketplace.UseBackground){
			Texture2D tx = Marketplace.Texture("background");
			// A missing texture, or one 10 pixels wide or less, leaves the sprites unchanged.
			if(!tx || tx.width <= 10) yield break;			
			foreach(tk2dSpriteFromTexture it in _background)
				it.Create(tk2dSpriteCollectionSize.ForResolution(3, tx.width, tx.height), tx, tk2dBaseSprite.Anchor.MiddleCenter);
		}			
	}
}
}
