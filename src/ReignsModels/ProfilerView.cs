/*
 * Reads each deck listed in DeckController.decksToRead as JSON straight from the Assets folder,
 * gathers the quotes of cards whose galleryType is Politician under their politician, and writes
 * one text file per politician into the Development folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

namespace ReignsModels {
    public class ProfilerView : MonoBehaviour
    {
        private Dictionary<string, string> politicianQuotesDictionary;

        private void Start() {
            politicianQuotesDictionary = new Dictionary<string, string>();
            
            foreach (string deckName in DeckController.decksToRead) {
                DeckJson deck = JsonUtility.FromJson<DeckJson>(File.ReadAllText("Assets/Resources/Decks/" + deckName + ".json"));
                foreach (CardJson card in deck.cards) {
                    if (card.galleryType == "Politician") {
                        if (!politicianQuotesDictionary.ContainsKey(card.politician)) {
                            // Each entry is the quote followed by the card name in brackets; later
                            // cards of the same politician are appended on new lines in deck
                            // order.
                            politicianQuotesDictionary.Add(card.politician, card.quote + " (" + card.name + ")");
                        } else {
                            politicianQuotesDictionary[card.politician] += Environment.NewLine + card.quote + " (" + card.name + ")";
                        }
                    }
                }
            }

            foreach (var pair in politicianQuotesDictionary) {
                // Existing files are overwritten, and a missing Development folder makes
                // WriteAllText throw.
                File.WriteAllText("Development/" + pair.Key + ".txt", pair.Value);
            }

            Debug.Log("Politician Profiles made with success. Proceed to Development folder to check it.");
        }
    }
}
