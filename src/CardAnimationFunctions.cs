/*
 * Public methods destroy the linked card or tell its CardView the flip ended.
 */
using UnityEngine;

public class CardAnimationFunctions : MonoBehaviour
{
    public GameObject card;

    public void Destroy()
    {
        Destroy(card);
    }

    public void EndFlip()
    {
        card.GetComponent<CardView>().EndFlip();
    }
}
