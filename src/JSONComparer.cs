/*
 * Merges a main JSON array into a sub JSON array, matching elements by their "code" field, and
 * returns the merged array as a JSON string. `UpdateSubJson` parses both texts and records the
 * next free id from the sub list. `ReflectChanges` then walks the main list in order. A matching
 * sub item gets desc and note refreshed from main. An unmatched code becomes a new item with a
 * fresh id and default fields. The output follows the main list's order, and sub items whose code
 * is absent from main are logged but not carried into the result.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using StoreManeger;
using System.Collections.Generic;
public class JSONComparer : MonoBehaviour
{
    public static JSONComparer ins;
    /// <summary>
    /// Next id to hand out; `UpdateSubJson` sets it before `ReflectChanges` runs, and
    /// `CreateNewItemFromMain` advances it for each new item.
    /// </summary>
    int lastId;
    private void Awake()
    {
        ins = this;
    }

    public string UpdateSubJson(string MainJSON, string SubJSON) 
    {
        JsonData mainData = JsonMapper.ToObject(MainJSON);
        JsonData subData = JsonMapper.ToObject(SubJSON);

        // Must run before `ReflectChanges`, because new items draw their ids from this field.
        lastId = GetLastId(subData);
        string updatedSubJson = JsonMapper.ToJson(ReflectChanges(mainData, subData));
        
        Debug.Log("Current JSON Updated with new DATA!");

        return updatedSubJson;
    }

    private JsonData ReflectChanges(JsonData mainData, JsonData subData)
    {
        JsonData updatedSubData = new JsonData();
        updatedSubData.SetJsonType(JsonType.Array);

        for (int i = 0; i < mainData.Count; i++)
        {
            string code = mainData[i]["code"].ToString();
            JsonData subItem = FindItemByCode(subData, code);

            if (subItem == null)
            {
                // Add new item from the main list to the sub list
                JsonData newItem = CreateNewItemFromMain(mainData[i]);
                updatedSubData.Add(newItem);
            }
            else
            {
                // Update existing item in the sub list with some data from the main list
                JsonData updatedItem = UpdateItemFromMain(subItem, mainData[i]);
                updatedSubData.Add(updatedItem);
            }
        }

        // Report items of the sub list that do not exist in the main list
        for (int i = 0; i < subData.Count; i++)
        {
            string code = subData[i]["code"].ToString();
            // Such items are already missing from `updatedSubData`; this loop only reports them.
            if (!ExistsInMain(mainData, code))
            {
                Debug.Log("Some items removed due to main JSON file");
            }
        }

        return updatedSubData;
    }

    private JsonData FindItemByCode(JsonData jsonArray, string code)
    {
        for (int i = 0; i < jsonArray.Count; i++)
        {
            if (jsonArray[i]["code"].ToString() == code)
            {
                return jsonArray[i];
            }
        }
        return null;
    }

    private bool ExistsInMain(JsonData mainData, string code)
    {
        for (int i = 0; i < mainData.Count; i++)
        {
            if (mainData[i]["code"].ToString() == code)
            {
                return true;
            }
        }
        return false;
    }

    private JsonData CreateNewItemFromMain(JsonData mainItem)
    {
        JsonData newItem = new JsonData();
        // Post-increment: for sub ids 3 and 7, `GetLastId` gives 8, so the first new item gets 8
        // and the next gets 9.
        newItem["id"] = lastId++; // Default or additional fields if necessary
        newItem["code"] = mainItem["code"] ?? "";
        // Copies desc only when the main item has that key, falling back to an empty string
        // otherwise.
        newItem["desc"] = ((IDictionary)mainItem).Contains("desc") ? mainItem["desc"] ?? "" : "";
        newItem["note"] = ((IDictionary)mainItem).Contains("note") ? mainItem["note"] ?? "" : "";
        newItem["p_d"] = "";
        newItem["e_d"] = "";
        newItem["price"] = "0.0";
        newItem["dprt"] = "";
        newItem["category"] = "";
        newItem["parent"] = "";
        newItem["layers"] = "1";
        
        return newItem;
    }

    private JsonData UpdateItemFromMain(JsonData subItem, JsonData mainItem)
    {
        // Update specific fields from the main list to the sub list
        subItem["desc"] = ((IDictionary)mainItem).Contains("desc") ? mainItem["desc"] : subItem["desc"];
        // Only keys present in the main item overwrite; otherwise the sub item's own value stays.
        // The sub item is changed in place and the same object is added to the output.
        subItem["note"] = ((IDictionary)mainItem).Contains("note") ? mainItem["note"] : subItem["note"];
        return subItem;
    }


    /// <summary>
    /// Each sub element needs an "id" whose text `int.Parse` accepts. The result is the highest id
    /// plus one, and 1 for an empty array.
    /// </summary>
    private int GetLastId(JsonData jsonData)
    {
        int lastId = 0;
        for (int i = 0; i < jsonData.Count; i++)
        {
            int currentId = int.Parse(jsonData[i]["id"].ToString());
            if (currentId > lastId)
            {
                lastId = currentId;
            }
        }
        return lastId + 1; // Return next available ID
    }


}
