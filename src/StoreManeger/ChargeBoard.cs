/*
 * Fills a board's shelves one at a time: each ChargeShelf gets its board data and is enabled, and
 * the next starts only after that shelf disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StoreManeger
{
    public class ChargeBoard : MonoBehaviour
    {

        #region Methods 
        public ChargeShelf[] shelves;
        public Board theBoard;
        public int maxShelves;

        void Start()
        {

        }
        void OnEnable()
        {
            StartCoroutine(FillBoard());
        }
        IEnumerator FillBoard()
        {
            yield return true;
            for (int f = 0; f < theBoard.shelves.Length; f++)
            {
                string W_shelf = shelves[f].theShelf.w;
                string H_shelf = shelves[f].theShelf.h;
                string D_shelf = shelves[f].theShelf.d;
                // The component's own w, h and d survive the swap; as Shelf is a reference type,
                // writing them also changes theBoard.shelves[f].
                shelves[f].theShelf = theBoard.shelves[f];
                shelves[f].theShelf.w = W_shelf;
                shelves[f].theShelf.h = H_shelf;
                shelves[f].theShelf.d = D_shelf;
                // Enabling runs ChargeShelf.OnEnable, which builds sections from theShelf, so
                // theShelf is set first.
                shelves[f].enabled = true;
                while (shelves[f].enabled)
                {
                    yield return new WaitForSeconds(ChargeStore.delayTime);
                }

            }
            enabled = false;
        }
        #endregion
    }
}
