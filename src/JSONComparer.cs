using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using StoreManeger;
using System.Collections.Generic;
/// <summary>
/// Merges a main product list into a secondary list keyed by "code". The secondary list keeps its
/// own ids and fields. The single instance is exposed through ins, which is set in Awake.
/// </summary>
public class JSONComparer : MonoBehaviour
{
    public static JSONComparer ins;
    int lastId;
    private void Awake()
    {
        ins = this;
    }

    /// <summary>
    /// Both arguments must parse as JSON arrays of objects that each carry "code", and sub-list
    /// items also need an integer "id". The result follows main-list order.
    /// </summary>
    public string UpdateSubJson(string MainJSON, string SubJSON) 
    {
        JsonData json1Data = JsonMapper.ToObject(MainJSON);
        JsonData json2Data = JsonMapper.ToObject(SubJSON);

        // Must run before ReflectChanges, because new items take ids counting up from this value.
        lastId = GetLastId(json2Data);
        string updatedJson2 = JsonMapper.ToJson(ReflectChanges(json1Data, json2Data));
        
        Debug.Log("Current JSON Updated with new DATA!");

        return updatedJson2;
    }

    private JsonData ReflectChanges(JsonData json1Data, JsonData json2Data)
    {
        JsonData updatedJson2 = new JsonData();
        // Typed as an array up front, so the result is an array even when the main list is empty.
        updatedJson2.SetJsonType(JsonType.Array);

        for (int i = 0; i < json1Data.Count; i++)
        {
            string code = json1Data[i]["code"].ToString();
            // This is a linear search. If the sub list repeats a code, only the first match is
            // used.
            JsonData item2 = FindItemByCode(json2Data, code);

            if (item2 == null)
            {
                // Add new item from JSON 1 to JSON 2
                JsonData newItem = CreateNewItemFromJSON1(json1Data[i]);
                updatedJson2.Add(newItem);
            }
            else
            {
                // Update existing item in JSON 2 with some data from JSON 1
                JsonData updatedItem = UpdateItemFromJSON1(item2, json1Data[i]);
                updatedJson2.Add(updatedItem);
            }
        }

        // Report items of JSON 2 that do not exist in JSON 1
        for (int i = 0; i < json2Data.Count; i++)
        {
            string code = json2Data[i]["code"].ToString();
            // Such items are only logged and are left out of the result.
            if (!ExistsInJSON1(json1Data, code))
            {
                Debug.Log("Some items removed due to main JSON file");
            }
        }

        return updatedJson2;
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

    private bool ExistsInJSON1(JsonData json1Data, string code)
    {
        for (int i = 0; i < json1Data.Count; i++)
        {
            if (json1Data[i]["code"].ToString() == code)
            {
                return true;
            }
        }
        return false;
    }

    private JsonData CreateNewItemFromJSON1(JsonData item1)
    {
        JsonData newItem = new JsonData();
        // Post-increment: if the highest existing id is 7, the first new item gets 8 and the next
        // gets 9.
        newItem["id"] = lastId++; // Default or additional fields if necessary
        newItem["code"] = item1["code"] ?? "";
        newItem["desc"] = ((IDictionary)item1).Contains("desc") ? item1["desc"] ?? "" : "";
        newItem["note"] = ((IDictionary)item1).Contains("note") ? item1["note"] ?? "" : "";
        newItem["p_d"] = "";
        newItem["e_d"] = "";
        newItem["price"] = "0.0";
        newItem["dprt"] = "";
        newItem["category"] = "";
        newItem["parent"] = "";
        newItem["layers"] = "1";
        
        return newItem;
    }

    private JsonData UpdateItemFromJSON1(JsonData item2, JsonData item1)
    {
        // Update specific fields from JSON 1 to JSON 2
        item2["desc"] = ((IDictionary)item1).Contains("desc") ? item1["desc"] : item2["desc"];
        item2["note"] = ((IDictionary)item1).Contains("note") ? item1["note"] : item2["note"];
        return item2;
    }


    /// <summary>
    /// Returns one past the highest id, so ids 3, 7, 5 give 8 and an empty list gives 1. int.Parse
    /// throws on a non-integer id.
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
