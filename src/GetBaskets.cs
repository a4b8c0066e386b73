/*
 * Serializable row shapes for a list of user records, where each row carries its basket as JSON
 * text in a string field.
 */
using System.Collections.Generic;

[System.Serializable]
public class RowData
{
    public int id;
    public string name;
    public string pass;
    public string phone;
    public string email;
    public string basket;      // JSON string for the basket
    public string address;
    public string city;
    public string country;
    public int own;
    public int active;
}

[System.Serializable]
public class RowDataList
{
    /// <summary>
    /// Wraps the rows in a single object.
    /// </summary>
    public List<RowData> rows;
}
