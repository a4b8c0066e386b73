/// <summary>
/// The field name Identifier is the serialized key, so renaming it changes the payload.
/// </summary>
[System.Serializable]
public class VerificationRequest
{
    public string Identifier; // Can be email or username
}
