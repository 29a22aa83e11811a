/*
 * Holds the list of endings shown in the gallery, each paired with whether the player has unlocked
 * it. Awake publishes the instance and starts with an empty list, so InsertEnding calls must come
 * after it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ReignsModels
{
    public class GalleryModel : MonoBehaviour
    {
        public static GalleryModel Instance;

        public List<KeyValuePair<CardImageData, bool>> endingList;

        // Use this for initialization
        void Awake()
        {
            Instance = this;
            ResetEndings();
        }

        public void ResetEndings()
        {
            endingList = new List<KeyValuePair<CardImageData, bool>>();
        }

        public void InsertEnding(CardImageData cardImageData, bool unlocked)
        {
            this.endingList.Add(new KeyValuePair<CardImageData, bool>(cardImageData, unlocked));
        }
    }
}
