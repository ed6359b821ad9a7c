// Stand-in for the OUYA controller and store bridge (a device and a store service, not rebuilt): the
// host feeds the controller; the store lists what it is given and answers every purchase unpaid.
using System;
using System.Collections.Generic;

public static class OuyaInput
{
	static HashSet<string> held = new HashSet<string> (), fresh = new HashSet<string> (), pressed = new HashSet<string> ();
	public static Dictionary<string, float> axes = new Dictionary<string, float> ();

	public static bool GetButton (string name) { return held.Contains (name); }
	public static bool GetButtonDown (string name) { return pressed.Contains (name); }
	public static float GetAxis (string name) { float v; return axes.TryGetValue (name, out v) ? v : 0; }

	public static void SetButton (string name, bool down) { if (!down) held.Remove (name); else if (held.Add (name)) fresh.Add (name); }
	/// <summary>Called by the host before each frame: a button that went down since counts as pressed in it.</summary>
	public static void BeginFrame () { pressed = fresh; fresh = new HashSet<string> (); }
	public static void Reset () { held.Clear (); fresh.Clear (); pressed.Clear (); axes.Clear (); }
}

public static class OuyaBridge
{
	public class Product
	{
		public string identifier, name;
		public int priceInCents;
		public string localizedPrice () { return string.Format (System.Globalization.CultureInfo.InvariantCulture, "${0:0.00}", priceInCents / 100.0); }
	}

	public class Receipt
	{
		public string identifier;
		public int priceInCents;
		public DateTime purchaseDate;
	}

	public static string[] devices = { "controller 1" };
	/// <summary>No gamer is signed in.</summary>
	public static string activeGamerUuid = "";
	public static List<Product> products = new List<Product> ();
	public static List<Receipt> receipts = new List<Receipt> ();
	public static List<string> purchaseRequests = new List<string> ();

	public static event Action<string> onProductPurchased;
	public static event Action onReceiptsUpdated;
	public static event Action onProductsUpdated;

	public static void RequestProducts () { if (onProductsUpdated != null) onProductsUpdated (); }
	public static void RefreshReceipts () { if (onReceiptsUpdated != null) onReceiptsUpdated (); }

	/// <summary>The store answers unpaid: the request is kept and no purchase is ever reported.</summary>
	public static void PurchaseProduct (string identifier) { purchaseRequests.Add (identifier); }

	/// <summary>For a test's own call only: reports a purchase as the store would.</summary>
	public static void RaiseProductPurchased (string identifier) { if (onProductPurchased != null) onProductPurchased (identifier); }

	public static void Reset ()
	{
		devices = new [] { "controller 1" };
		products.Clear (); receipts.Clear (); purchaseRequests.Clear ();
		onProductPurchased = null; onReceiptsUpdated = null; onProductsUpdated = null;
	}
}
