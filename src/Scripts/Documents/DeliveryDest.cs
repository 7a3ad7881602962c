// The mailboxes that mail is delivered to.
public enum DeliveryDest
{
    None
}
