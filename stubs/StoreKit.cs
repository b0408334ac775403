// Stand-in for the app store's billing plug-in. It answers unpaid: a purchase fails, or is
// cancelled when the player closes the store, and is never paid, unless a test's own call marks
// that product paid (MarkPaid); a restore gives back only those. A test may also make the store
// unsupported or have the player cancel. The game and the example set none of it.
using System.Collections.Generic;
using System.Linq;

public static class StoreKit
{
	public enum Answer { Paid, PaidBefore, Failed, Cancelled, Unsupported }

	public static bool supported = true;
	public static bool playerCancels;
	static HashSet<string> paid = new HashSet<string>();
	static HashSet<string> bought = new HashSet<string>();

	public static void MarkPaid(string sku)
	{
		paid.Add(sku);
	}

	public static void Clear()
	{
		paid.Clear();
		bought.Clear();
		supported = true;
		playerCancels = false;
	}

	public static Answer Purchase(string sku, out string error)
	{
		error = playerCancels ? "the player closed the store" : "no payment was made for " + sku;
		if(!supported) return Answer.Unsupported;
		if(bought.Contains(sku)) return Answer.PaidBefore;
		if(!paid.Contains(sku)) return playerCancels ? Answer.Cancelled : Answer.Failed;
		bought.Add(sku);
		return Answer.Paid;
	}

	// The products paid for, or null when the store can't be reached.
	public static string[] Restore()
	{
		return supported ? paid.ToArray() : null;
	}
}
