/*
 * Gift record whose fillData sets only label, lowercased, quantity and timestamp, leaving the
 * other fields untouched.
 */
using System;
using UnityEngine;

public class GiftVO : BaseData
{
    public string request_id;
    public UserVO sender;
	public string name;
	public string label;
	public string label_long;
	public int quantity;
	public bool accepted;
	public double timestamp;
	public double localTimeCounterFinish;
	public double max_quantity;
	public double cooldown;
	public bool countdown;

    protected override void fillData(Amf.Amf3Object data)
    {
		label = (string)data["label"];
		label = label.ToLower();
		// A missing quantity becomes 0.
		if(data["quantity"] != null)
		{
			quantity = (int)data["quantity"];
		}else{
			quantity = 0;
		}
		timestamp = Convert.ToDouble(data["timestamp"]);
    }
}
