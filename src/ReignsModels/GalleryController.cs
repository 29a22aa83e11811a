/*
 * Rebuilds the gallery model from the endings asset list and marks each ending seen or unseen from
 * the player save. It runs on Start and again whenever another controller records a new ending.
 */
using UnityEngine;

namespace ReignsModels
{
    public class GalleryController : MonoBehaviour
    {
        public static GalleryController Instance;
        public CardData endings;

        // Start is called before the first frame update
        void Start()
        {
            Instance = this;
            UpdateGallery();
        }

        public void UpdateGallery()
        {
            var galleryModel = GalleryModel.Instance;

            var endingsArray = endings.ImageDataList.ToArray();
            galleryModel.ResetEndings();
            var endingsSeen = PlayerModel.Instance.Save.endingsSeen;

            // The loop starts at index 1, so the list's first entry is never inserted.
            for (int i = 1, lenght = endingsArray.Length; i < lenght; i++)
            {
                galleryModel.InsertEnding(endingsArray[i], endingsSeen.Contains(endingsArray[i].Name));
            }
        }
    }
}
