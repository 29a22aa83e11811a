/*
 * Draws the deck questlines as a DGML directed graph. Start loads each deck named in
 * DeckController.decksToRead from Resources twice. The first pass indexes decks by requirement
 * parameter, adds one colored node per card by deck type, records each deck's first card and then
 * adds a Reelection group node. The second pass links cards: chains through Linear decks and
 * non-reelection Random decks, one link per action target through ParseActions, which depends on
 * both first-pass dictionaries, and containment links into the group. DGMLWriter keeps the nodes
 * and links and serializes them to Development/Quest-Profile.dgml.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace ReignsModels
{
    public class QuestProfilerView : MonoBehaviour
    {
        /// <summary>
        /// Deck name to its first card's name, the node that terminate and close links point at; a
        /// deck name missing here makes ParseActions throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> deckNameToFirstCard;
        /// <summary>
        /// Requirement parameter to the decks that need it, filled in the first pass and read by
        /// ParseActions for addParameter and by Start for the reelection key; a parameter no deck
        /// requires throws on lookup.
        /// </summary>
        private Dictionary<string, List<DeckJson>> parameterToDeck;
        private DGMLWriter dgmlModel;

        private void Start() {
            deckNameToFirstCard = new Dictionary<string, string>();
            parameterToDeck = new Dictionary<string, List<DeckJson>>();
            dgmlModel = new DGMLWriter();

            foreach (string deckName in DeckController.decksToRead) {
                DeckJson deck = JsonUtility.FromJson<DeckJson>(Resources.Load<TextAsset>("Decks/" + deckName).text);
                if (deck.requirement.parameter != null) {
                    if (!parameterToDeck.ContainsKey(deck.requirement.parameter)) {
                        parameterToDeck.Add(deck.requirement.parameter, new List<DeckJson>());
                    }
                    parameterToDeck[deck.requirement.parameter].Add(deck);
                }

                if (deck.deckType == "Tree") {
                    foreach (CardJson card in deck.cards) {
                        // Every deck needs at least one card, since cards[0] is read for it;
                        // deck.cards[0] == card compares references, so only the first card gets
                        // the first-card color, while Ending cards share one color in Tree, Linear
                        // and Random decks.
                        dgmlModel.AddNode(
                            new DGMLWriter.Node(
                                card.name,
                                card.name,
                                card.quote,
                                card.politician,
                                card.galleryType == "Ending" ? "#D1686D" : deck.cards[0] == card ? "#2B6D12" : "#73B55B"
                            )
                        );
                    }
                } else if (deck.deckType == "Linear") {
                    foreach (CardJson card in deck.cards) {
                        dgmlModel.AddNode(
                            new DGMLWriter.Node(
                                card.name,
                                card.name,
                                card.quote,
                                card.politician,
                                card.galleryType == "Ending" ? "#D1686D" : deck.cards[0] == card ? "#806D15" : "#D4C26A"
                            )
                        );
                    }
                } else if (deck.deckType == "Random") {
                    foreach (CardJson card in deck.cards) {
                        dgmlModel.AddNode(
                            new DGMLWriter.Node(
                                card.name,
                                card.name,
                                card.quote,
                                card.politician,
                                card.galleryType == "Ending" ? "#D1686D" : "#5C5C7F"
                            )
                        );
                    }
                } else if (deck.deckType == "GameOver") {
                    // GameOver cards take one of two colors, picked by whether the card name ends
                    // in 1.
                    foreach (CardJson card in deck.cards) {
                        dgmlModel.AddNode(
                            new DGMLWriter.Node(
                                card.name,
                                card.name,
                                card.quote,
                                card.politician,
                                card.name.EndsWith("1") ? "#7D151A" : "#D1686D"
                            )
                        );
                    }
                }

                // Add throws if two decks share a deckName.
                deckNameToFirstCard.Add(deck.deckName, deck.cards[0].name);
            }

            // The indexer, unlike Add, replaces any deck entry named Reelection, so terminate and
            // close links for it point at the group node.
            deckNameToFirstCard["Reelection"] = "Reelection";
            // Passing true sets Group to Expanded, which makes this node a DGML group container
            // for the Contains links below.
            dgmlModel.AddNode(new DGMLWriter.Node("Reelection", "Reelection", "Reelection", "Reelection", "#371356", true));

            foreach (string deckName in DeckController.decksToRead) {
                // Parsed again, so the second pass works on new objects, not the ones kept in
                // parameterToDeck.
                DeckJson deck = JsonUtility.FromJson<DeckJson>(Resources.Load<TextAsset>("Decks/" + deckName).text);
                
                if (deck.deckType == "Linear") {
                    CardJson previousCard = null;
                    foreach (CardJson card in deck.cards) {
                        if (previousCard != null) {
                            var action = "(" + (previousCard.leftActions.scoreIncrease ? "1" : "0") + "/" + (previousCard.rightActions.scoreIncrease ? "1" : "0") + ")";
                            // Each card links to the next, labeled with the left and right
                            // scoreIncrease flags and then the right and left answers: flags true
                            // and false with rightAnswer Yes and leftAnswer No give (1/0)Yes/No.
                            dgmlModel.AddLink(new DGMLWriter.Link(previousCard.name, card.name, action + previousCard.rightAnswer + "/" + previousCard.leftAnswer, "White"));
                        }
                        previousCard = card;
                    }
                }
                else if (deck.deckType == "Random" && deck.deckCategory != "Reelection") {
                    CardJson previousCard = null;
                    foreach (CardJson card in deck.cards) {
                        if (previousCard != null) {
                            var action = "(" + (previousCard.leftActions.scoreIncrease ? "1" : "0") + "/" + (previousCard.rightActions.scoreIncrease ? "1" : "0") + ")";
                            dgmlModel.AddLink(new DGMLWriter.Link(previousCard.name, card.name, action + previousCard.rightAnswer + "/" + previousCard.leftAnswer, "White"));
                        }
                        previousCard = card;
                    }
                    // After the chain the last card links back to the first, its answers in left
                    // then right order; a one-card deck links the card to itself.
                    var loopAction = "(" + (previousCard.leftActions.scoreIncrease ? "1" : "0") + "/" + (previousCard.rightActions.scoreIncrease ? "1" : "0") + ")";
                    dgmlModel.AddLink(new DGMLWriter.Link(previousCard.name, deck.cards[0].name, loopAction + previousCard.leftAnswer + "/" + previousCard.rightAnswer, "White"));
                }

                // Actions are parsed for every deck type after this deck's chain links exist, so
                // an action aimed at the next card merges into its chain link.
                foreach (CardJson card in deck.cards) {
                    ParseActions(card.leftActions, card, card.leftAnswer);
                    ParseActions(card.rightActions, card, card.rightAnswer);
                }
                
                // Contains links from the group node place every card of a Reelection-category
                // deck inside the group.
                if (deck.deckCategory == "Reelection") {
                    foreach (CardJson card in deck.cards) {
                        dgmlModel.AddLink(new DGMLWriter.Link("Reelection", card.name, "Contains"));
                    }
                }
            }

            // Decks needing reelection with requirement quantity 1 get both a colored link labeled
            // reelection and a Contains link from the group node; if no deck needs reelection this
            // lookup throws.
            foreach (DeckJson deck in parameterToDeck["reelection"]) {
                if (deck.requirement.quantity == 1) {
                    foreach (CardJson card in deck.cards) {
                        dgmlModel.AddLink(new DGMLWriter.Link("Reelection", card.name, "reelection", "#00C8C8"));
                        dgmlModel.AddLink(new DGMLWriter.Link("Reelection", card.name, "Contains"));
                    }
                }
            }

            // The Development folder must already exist for XmlWriter.Create to open the file.
            dgmlModel.Serialize("Development/Quest-Profile.dgml");

            Debug.Log("Questlines Profile made with success. Proceed to Development folder to check it.");
        }

        /// <summary>
        /// Adds one link per target an action reaches. When Links already holds a link from this
        /// card's name to that target, its label is extended with " / " and the new part instead of
        /// a second arrow being drawn: a chain label (1/0)Yes/No becomes (1/0)Yes/No / (0)(Add)
        /// Accept. Matching goes by card name, so cards sharing a name merge their links.
        /// </summary>
        private void ParseActions(CardAction action, CardJson card, string answer) {
            if (action.addCardToDeck != null) {
                var link_label = "(" + (action.scoreIncrease ? "1" : "0") + ")";
                if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == action.addCardToDeck)) {
                    var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == action.addCardToDeck);
                    existingLink.Label = existingLink.Label + " / " + link_label + "(Add) " + answer;
                } else {
                    dgmlModel.AddLink(new DGMLWriter.Link(card.name, action.addCardToDeck, link_label + "(Add) " + answer, "White"));
                }
            }

            if (action.reactWith != null) {
                var link_label = "(" + (action.scoreIncrease ? "1" : "0") + ")";
                if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == action.reactWith)) {
                    var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == action.reactWith);
                    existingLink.Label = existingLink.Label + " / " + link_label + "(React) " + answer;
                } else {
                    dgmlModel.AddLink(new DGMLWriter.Link(card.name, action.reactWith, link_label + "(React) " + answer, "White"));
                }
            }

            // One link per deck requiring the parameter; a merged link is also recolored to the
            // parameter color.
            if (action.addParameter != null) {
                foreach (DeckJson parameterDeck in parameterToDeck[action.addParameter]) {
                    // Links target the first card of each deck needing the parameter.
                    if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == parameterDeck.cards[0].name)) {
                        var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == parameterDeck.cards[0].name);
                        existingLink.Label = existingLink.Label + " / (Parameter) " + action.addParameter;
                        dgmlModel.Links.Find(link => link.Source == card.name && link.Target == parameterDeck.cards[0].name).Stroke = "#00C8C8";
                    } else {
                        dgmlModel.AddLink(new DGMLWriter.Link(card.name, parameterDeck.cards[0].name, "(Parameter) " + action.addParameter, "#00C8C8"));
                    }
                }
            }

            if (action.terminateDeck != null) {
                // Terminate links point at the first card of the named deck and recolor a merged
                // link.
                if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == deckNameToFirstCard[action.terminateDeck])) {
                    var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[action.terminateDeck]);
                    existingLink.Label = existingLink.Label + " / (Terminate) " + action.terminateDeck;
                    dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[action.terminateDeck]).Stroke = "#FF0030";
                } else {
                    dgmlModel.AddLink(new DGMLWriter.Link(card.name, deckNameToFirstCard[action.terminateDeck], "(Terminate) " + action.terminateDeck, "#FF0030"));
                }
            }

            if (action.terminateDecks != null) {
                foreach (string deckToTerminate in action.terminateDecks) {
                    if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToTerminate])) {
                        var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToTerminate]);
                        existingLink.Label = existingLink.Label + " / (Terminate) " + deckToTerminate;
                        dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToTerminate]).Stroke = "#FF0030";
                    } else {
                        dgmlModel.AddLink(new DGMLWriter.Link(card.name, deckNameToFirstCard[deckToTerminate], "(Terminate) " + deckToTerminate, "#FF0030"));
                    }
                }
            }

            // Works like terminateDecks, but labeled Close and drawn in its own color.
            if (action.closeDecks != null) {
                foreach (string deckToClose in action.closeDecks) {
                    if (dgmlModel.Links.Exists(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToClose])) {
                        var existingLink = dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToClose]);
                        existingLink.Label = existingLink.Label + " / (Close) " + deckToClose;
                        dgmlModel.Links.Find(link => link.Source == card.name && link.Target == deckNameToFirstCard[deckToClose]).Stroke = "#D46A6A";
                    } else {
                        dgmlModel.AddLink(new DGMLWriter.Link(card.name, deckNameToFirstCard[deckToClose], "(Close) " + deckToClose, "#D46A6A"));
                    }
                }
            }

            // Win and lose outcomes become links from this same card, with the same answer in
            // their labels.
            if (action.reelectionWith.tryElectWith != null) {
                ParseActions(action.reelectionWith.onWin, card, answer);
                ParseActions(action.reelectionWith.onLose, card, answer);
            }
        }

        private void ParseActions(ReelectionAction actions, CardJson card, string answer) {
            // Copies each field of the ReelectionAction into a new CardAction so the main overload
            // can read it, giving it a fresh Reelection rather than a nested one.
            CardAction newActions = new CardAction();
            newActions.scoreIncrease = actions.scoreIncrease;
            newActions.removeCard = actions.removeCard;
            newActions.showAd = actions.showAd;
            newActions.addAnotherCard = actions.addAnotherCard;
            newActions.endGame = actions.endGame;
            newActions.closeDecks = actions.closeDecks;
            newActions.terminateDeck = actions.terminateDeck;
            newActions.terminateDecks = actions.terminateDecks;
            newActions.addCardToDeck = actions.addCardToDeck;
            newActions.reactWith = actions.reactWith;
            newActions.addParameter = actions.addParameter;
            newActions.setCurrentTrend = actions.setCurrentTrend;
            newActions.reelectionWith = new Reelection();
            ParseActions(newActions, card, answer);
        }

        /// <summary>
        /// Links holds class instances, so Find in ParseActions returns the stored link, and label
        /// or stroke edits change what is serialized.
        /// </summary>
        public class DGMLWriter
        {
            public List<Node> Nodes { get; protected set; }
            public List<Link> Links { get; protected set; }

            public DGMLWriter()
            {
                Nodes = new List<Node>();
                Links = new List<Link>();
            }

            public void AddNode(Node n)
            {
                Nodes.Add(n);
            }

            public void AddLink(Link l)
            {
                Links.Add(l);
            }

            public void Serialize(string xmlpath)
            {
                // Nodes and Links are copied into arrays when Serialize runs, so links added
                // afterwards are not written.
                DGMLWriter.Graph g = new DGMLWriter.Graph(Nodes.ToArray(), Links.ToArray());

                // XmlSerializer names the root DirectedGraph in the DGML namespace and writes the
                // arrays as Nodes and Links elements holding Node and Link children, with each
                // field as an attribute.
                XmlRootAttribute xRoot = new XmlRootAttribute("DirectedGraph");
                xRoot.Namespace = "http://schemas.microsoft.com/vs/2009/dgml";
                var serializer = new XmlSerializer(typeof(DGMLWriter.Graph), xRoot);

                var settings = new XmlWriterSettings();
                settings.Indent = true;
                using (var w = XmlWriter.Create(xmlpath, settings))
                {
                    serializer.Serialize(w, g);
                }
            }

            public class Graph
            {
                public DGMLWriter.Node[] Nodes;
                public DGMLWriter.Link[] Links;

                /// <summary>
                /// XmlSerializer needs the public parameterless constructors on Graph, Node and
                /// Link.
                /// </summary>
                public Graph()
                {

                }

                public Graph(DGMLWriter.Node[] Nodes, DGMLWriter.Link[] Links)
                {
                    this.Nodes = Nodes;
                    this.Links = Links;
                }
            }

            public class Node
            {
                [XmlAttribute]
                public string Id;
                [XmlAttribute]
                public string Label;
                [XmlAttribute]
                public string Quote;
                [XmlAttribute]
                public string Background;
                [XmlAttribute]
                public string Icon;
                [XmlAttribute]
                public string Group;

                public Node()
                {

                }

                /// <summary>
                /// Id and Label take the card name; the icon path is built from the politician
                /// name, and only a group node gets Group set to Expanded.
                /// </summary>
                public Node(string id, string label, string quote, string icon, string color, bool group = false)
                {
                    Id = id;
                    Label = label;
                    Quote = quote;
                    Background = color;
                    Icon = "Icons\\" + icon + ".png";
                    Group = group ? "Expanded" : "";
                }
            }

            public class Link
            {
                [XmlAttribute]
                public string Source;
                [XmlAttribute]
                public string Target;
                [XmlAttribute]
                public string Label;
                [XmlAttribute]
                public string Stroke;
                [XmlAttribute]
                public string Category;

                public Link()
                {

                }

                public Link(string source, string target, string label, string stroke)
                {
                    Source = source;
                    Target = target;
                    Label = label;
                    Stroke = stroke;
                    Category = "";
                }

                /// <summary>
                /// Category-only link such as Contains; XmlSerializer leaves the null Label and
                /// Stroke out of the XML.
                /// </summary>
                public Link(string source, string target, string category)
                {
                    Source = source;
                    Target = target;
                    Label = null;
                    Stroke = null;
                    Category = category;
                }
            }
        }
    }
}
