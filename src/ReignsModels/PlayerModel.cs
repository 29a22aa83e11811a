/*
 * Keeps one player object alive across scene loads and holds the save that other components read.
 * Save stays null until InitializeSave or LoadSave runs, and components that read Save.state in
 * Start depend on that having happened. SystemReady fires every registered callback on each call,
 * and ResetOnSystemReady drops all of them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace ReignsModels
{
    public class PlayerModel : MonoBehaviour
    {
        public static PlayerModel Instance { get; private set; }
        private Action onSystemReadyCb;

        /// <summary>
        /// Representação do save do jogador contendo todo o estado em um único objeto.
        /// </summary> 
        public PlayerSave10112 Save { get; private set; }

        // Use this for initialization
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
                Destroy(gameObject);
        }

        public void RegisterOnSystemReady(Action callback)
        {
            this.onSystemReadyCb += callback;
        }

        public void SystemReady()
        {
            if (onSystemReadyCb != null)
                onSystemReadyCb();
        }

        public void ResetOnSystemReady()
        {
            this.onSystemReadyCb = null;
        }

        public void InitializeSave()
        {
            Save = new PlayerSave10112();
        }

        public void LoadSave(PlayerSave10112 save)
        {
            this.Save = save;
        }
    }
}
