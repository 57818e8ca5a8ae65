/*
 * Starts an SDK payment: clears the waiting panel, then pays price times 100 (6 becomes 600) under
 * a uid_server_pid_timestamp reference.
 */
using Utils;
using UnityEngine;

public class AndroidPay : MonoBehaviour {

    static AndroidJavaClass android = null;

    public static void BuySomething(string objName, string callbackName, string pid, string name, string comment, int price, int channel)
    {
        Payment.ClearWaittingPlane();

        LJSDK.Instance.pay(price * 100, name, 1, Swordman.Instance.Uid+"_"+Global.LAST_SERVER.ToString()+"_"+ pid+"_"+Global.getTimestamp(), "http://203.0.113.77:890/lj/callback.php");
    }
}
