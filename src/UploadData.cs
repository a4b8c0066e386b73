/// <summary>
/// Serializable, so Unity can serialize its public fields as one payload.
/// </summary>
[System.Serializable]
public class UploadData
{
    public string fileName;  //345_2123_DiningTable.usdz
    public string jsonData;  // JSON Data
    public int userId; // User ID as int
}
