/*
 * Looks up card artwork by name in four inspector-assigned collections: politicians, trends,
 * endings and popups. Each lookup scans its list in order and returns the first entry whose Name
 * matches. Otherwise it falls back to the list's first entry, so an unknown name still yields an
 * image.
 */
using UnityEngine;

namespace ReignsModels
{
    public class CardModel : MonoBehaviour
    {
        public CardData PoliticianData;
        public CardData TrendData;
        public CardData EndData;
        public CardData PopupData;

        public static CardModel Instance { get; private set; }

        void Start()
        {
            // Instance is only set in Start, so other components that read it during their own
            // Awake get null.
            Instance = this;
        }

        public CardImageData GetPoliticianImageData(string name)
        {
            foreach (CardImageData data in PoliticianData.ImageDataList)
            {
                if (data.Name == name)
                {
                    return data;
                }
            }

            // This fallback covers unknown or null names. An empty ImageDataList makes this index
            // throw ArgumentOutOfRangeException.
            return PoliticianData.ImageDataList[0];
        }

        public CardImageData GetTrendImageData(string name)
        {
            foreach (CardImageData data in TrendData.ImageDataList)
            {
                if (data.Name == name)
                {
                    return data;
                }
            }

            return TrendData.ImageDataList[0];
        }

        public CardImageData GetEndingImageData(string name)
        {
            foreach (CardImageData data in EndData.ImageDataList)
            {
                if (data.Name == name)
                {
                    return data;
                }
            }
            return EndData.ImageDataList[0];
        }

        public CardImageData GetPopupImageData(string name)
        {
            foreach (CardImageData data in PopupData.ImageDataList)
            {
                if (data.Name == name)
                {
                    return data;
                }
            }

            return PopupData.ImageDataList[0];
        }
    }
}
