/*
 * Package record; AppModel builds store SKUs from id and maps ids to server_id.
 */
using UnityEngine;

public class PackageVO
{
	public int id;
	public int server_id;
	public string title;
	public int currency;
	public string description;
	public int usd;
	public int gbp;
	public int cad;
	public int aud;
	public int eur;
}
