using UnityEngine;

// A spot on a mailbox where a letter waiting there is placed (the MailBox lists them).
public class MailLocation : MonoBehaviour
{
}
