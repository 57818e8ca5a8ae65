/*
 * Plain data holder for one mail entry: public fields only, no methods or validation.
 */
using UnityEngine;

public class Mail {
    public int id;
    public string title;
    public string from;
    public string icon;
    public string content;
    public string attachment;
    public string gift;
    public int send;
    public int status;
}
