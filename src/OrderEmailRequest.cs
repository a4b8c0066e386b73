/// <summary>
/// Without [Serializable], Unity cannot show or nest this type in inspector fields.
/// </summary>
public class OrderEmailRequest
{
    public string orderID; // Send orderId to the server
}
