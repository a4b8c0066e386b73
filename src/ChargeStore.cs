/*
 * Builds the selected store scene once the store data is ready. Start polls `StoreData` every half
 * second until it reports its data loaded, then sizes the board array from that data.
 * `LoadStorePrefab` places the store prefab named by the login's selected store.
 * `CreatBoardsInStore` spawns one board per store-data board at its stored pose.
 * `StartBoardsCharging` then hands each `ChargeBoard` its data and enables it, one at a time, and
 * only moves on once that board's `enabled` flag turns false. Each coroutine is started by the one
 * before it, so this order is fixed.
 */
using System.Collections;
using System.Collections.Generic;
using StoreManeger;
using UnityEngine;

public class ChargeStore : MonoBehaviour
{
    public Transform StoreGroup;
    public GameObject[] StorePrefabs;
    public Transform boardsGroup;
    public GameObject[] boardPrefabs;

    public ChargeBoard[] boards;
    public Board[] storeDataBoards;

    /// <summary>
    /// Poll interval, in seconds, while waiting for the current board to disable itself; it is
    /// static, so every `ChargeStore` shares one value.
    /// </summary>
    public static float delayTime = 0.05f;

    IEnumerator Start()
    {
        while(!StoreData.ins.storeDataIsLoaded)
        {
            yield return new WaitForSeconds(0.5f);
        }

        storeDataBoards = StoreData.ins.theStore.boards;
        // Sized from the store data, so index i in `boards` always pairs with index i in
        // `storeDataBoards`.
        boards = new ChargeBoard[storeDataBoards.Length];

        StartCoroutine(LoadStorePrefab());
    }

    IEnumerator LoadStorePrefab()
    {
        yield return true;
        Instantiate(FindStorePrefabByName(Login.ins.Selected_Store), Vector3.zero, Quaternion.identity, StoreGroup);
        StartCoroutine(CreatBoardsInStore(Login.ins.Selected_Store));
    }

    IEnumerator CreatBoardsInStore(string StoreName)
    {
        yield return true;

        for (int i = 0; i < boards.Length; i++)
        {
            // The prefab type comes from `BoardIdDictionary`, keyed by the 1-based index as text:
            // i = 0 looks up "1", and a type of "A" selects the prefab named "Board_A". A name
            // with no matching prefab makes `FindBoardPrefabByName` return null.
            GameObject newBoard = Instantiate(FindBoardPrefabByName("Board_"+StoreData.BoardIdDictionary[(i + 1).ToString()].type), boardsGroup);
            newBoard.transform.position = storeDataBoards[i].GetPosition();
            newBoard.transform.localEulerAngles = storeDataBoards[i].GetRotation();
            boards[i] = newBoard.GetComponent<ChargeBoard>();
        }

        yield return new WaitForSeconds(0.15f);
        StartCoroutine(StartBoardsCharging());
    }

    IEnumerator StartBoardsCharging()
    {
        yield return true;

        for (int i = 0; i < boards.Length; i++)
        {
            Debug.Log("Charge Board " + i);
            boards[i].theBoard = storeDataBoards[i];
            boards[i].enabled = true;
            // Blocks here until the board switches itself off, so boards charge strictly in
            // sequence and never overlap.
            while (boards[i].enabled)
            {
                yield return new WaitForSeconds(delayTime);
            }
        }
    }

    public GameObject FindStorePrefabByName(string storeName)
    {
        foreach (GameObject prefab in StorePrefabs)
        {
            if (prefab != null && prefab.name == storeName)
            {
                return prefab;
            }
        }
        return null;
    }

    public GameObject FindBoardPrefabByName(string boardName)
    {
        foreach (GameObject prefab in boardPrefabs)
        {
            if (prefab != null && prefab.name == boardName)
            {
                return prefab;
            }
        }
        return null;
    }

}
