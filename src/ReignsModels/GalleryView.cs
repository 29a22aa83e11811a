/*
 * Builds the endings gallery once, on the first frame where the canvas reference is still unset.
 * It finds the canvas by name, wires the open and close buttons, sorts the model's ending list,
 * and instantiates one prefab for each ending in a two-column grid. Opening and closing only
 * toggle an animator flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace ReignsModels
{
	public class GalleryView : MonoBehaviour {
    	public static GalleryView Instance;

		public GameObject EndingPrefab;

		private Transform ContentTransform; 
		private int added;

		// Use this for initialization
		void Start () {
			Instance = this;
		}

		public bool unlockAll;

		GameObject canvas;

		// Update is called once per frame
		void Update () {

			if(canvas == null){
				canvas = GameObject.Find("Canvas");

            	ContentTransform = canvas.transform.Find("Top Menu/Gallery View/Viewport/Content").GetComponent<Transform>();
				canvas.transform.Find("Top Menu/Options Menu/Gallery Button").GetComponent<Button>().onClick.AddListener(OpenGallery);
				canvas.transform.Find("Top Menu/Gallery View/Close Button").GetComponent<Button>().onClick.AddListener(CloseGallery);

				added = 0;
				List<KeyValuePair<CardImageData, bool>> list = GalleryModel.Instance.endingList;
                // Sorts in place, which changes the order of GalleryModel's own list: unlocked
                // endings come first, then endings are ordered by Name within each group.
                list.Sort(delegate (KeyValuePair<CardImageData, bool> ending1, KeyValuePair<CardImageData, bool> ending2)
                {
					if(ending1.Value && !ending2.Value){
						return -1;
					} else if(!ending1.Value && ending2.Value){
						return 1;
					} else{
						return ending1.Key.Name.CompareTo(ending2.Key.Name);
					}
                });
				foreach(KeyValuePair<CardImageData, bool> ending in list){
            		AddEnding(ending.Key, ending.Value);
				}
			}

		}

        private void AddEnding(CardImageData cardImageData, bool unlocked)
        {

			// The content grows by one row for every two endings, since row = added / 2. The first
			// two endings keep a height of 550, and the third and fourth raise it to 1000.
			ContentTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 550 + (added / 2) * 450);

            var endingImg = Instantiate(EndingPrefab, ContentTransform);
            // Even indices go to the left column at x -220 and odd indices to the right column at
            // 220. Row 1 sits at y -250 - 450 = -700.
            endingImg.GetComponent<RectTransform>().anchoredPosition =
				new Vector2(added % 2 == 0 ? -220 : 220, -250 - (added / 2) * 450);

            if (unlocked || unlockAll){
                endingImg.transform.GetComponent<Image>().sprite = cardImageData.Image;
                endingImg.transform.Find("Text").GetComponent<Text>().text = cardImageData.Name;
			} else{
                // Locked endings keep the prefab's own sprite and show only a placeholder label.
                endingImg.transform.Find("Text").GetComponent<Text>().text = "?";
			}
								added ++;

        }

        private void OpenGallery()
        {
			SoundView.Instance.PlaySFX("ButtonClick");
			// Open and close both target the first Animator found under the canvas, so its
			// controller needs a bool parameter named Gallery.
			canvas.GetComponentInChildren<Animator>().SetBool("Gallery", true);
        }
        private void CloseGallery()
        {
			SoundView.Instance.PlaySFX("ButtonClick");
			canvas.GetComponentInChildren<Animator>().SetBool("Gallery", false);
        }
    }
}
