/*
 * Shows a video ad after the player answers a card that asks for one. Start subscribes to the
 * queue's first-card changes, and each new front card gets ShowAd attached to the sides whose
 * flags request an ad. Only a failed showing is logged.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace ReignsModels
{
    public class AdView : MonoBehaviour
    {
        string gameId = "YOUR_GAME_ID";

        // Start is called before the first frame update
        void Start()
        {
            Advertisement.Initialize(gameId, true);
            QueueModel.Instance.RegisterOnFirstCardChange(RegisterAdsForCard);
        }

        void RegisterAdsForCard(Card card)
        {
            // Both sides are checked independently, so a card may show an ad on either answer, on
            // both, or on neither.
            if(card.LeftActionShowAd)
            {
                card.RegisterLeftActionCb(ShowAd);
            }
            if(card.RightActionShowAd)
            {
                card.RegisterRightActionCb(ShowAd);
            }
        } 

        void ShowAd(Card card)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("video", options);
        }

        void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
            }
        }

    }
}
