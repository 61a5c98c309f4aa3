/*
 * Static flag, kept for the app run: the subscription form was shown.
 */
using UnityEngine;

public class FTSubscribeCounter : MonoBehaviour
{
    public static bool SubscribeShown = false;
}
