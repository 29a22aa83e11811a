/*
 * CardData is a ScriptableObject asset made from Unity's Create menu that keeps a list of entries,
 * each pairing a Name with a background color and a sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ReignsModels
{
    [CreateAssetMenu(menuName = "CardData/Card Data")]
    public class CardData : ScriptableObject
    {
        /// <summary>
        /// The private field is what Unity serializes and shows in the inspector, and the property
        /// setter swaps the whole list reference.
        /// </summary>
        [SerializeField]
        private List<CardImageData> _ImageDataList;
        public List<CardImageData> ImageDataList
        {
            get { return _ImageDataList; }
            set { _ImageDataList = value; }
        }        
    }
    
    /// <summary>
    /// Serializable so Unity can store entries inside the list; nothing here keeps Name unique.
    /// </summary>
    [System.Serializable]
    public class CardImageData
    {
        [SerializeField]
        private string _Name;
        [SerializeField]
        private Color _BackgroundColor;
        [SerializeField]
        private Sprite _Image;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }
        public Sprite Image
        {
            get { return _Image; }
            set { _Image = value; }
        }
    }
    
}
