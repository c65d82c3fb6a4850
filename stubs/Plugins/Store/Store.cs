// Stand-in for the store's billing service: every purchase is refused (unpaid) unless a test's own call sets PayNextPurchase.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Billing
{
    /// <summary>A paid purchase: the store's order id and receipt, for the game server to verify.</summary>
    public sealed class Purchase
    {
        public string orderId, purchaseToken, receipt, time;
    }

    public static class Store
    {
        static bool hooked;
        static int orders;

        /// <summary>Only tests reach this (internal): the next purchase is paid, then the store refuses again.</summary>
        internal static bool PayNextPurchase;

        /// <summary>Asks the store to charge for a product: onPaid with the purchase, or onFailed with the reason.</summary>
        public static void Buy(string productId, Action<Purchase> onPaid, Action<string> onFailed)
        {
            if (!hooked) { hooked = true; Engine.OnReset += () => PayNextPurchase = false; }
            if (!PayNextPurchase)
            {
                Console.WriteLine($"[store] buy {productId}: refused (unpaid)");
                onFailed("payment declined");
                return;
            }
            PayNextPurchase = false;
            string order = "ORDER." + Guid.NewGuid().ToString("N").Substring(0, 12) + "." + ++orders;
            Console.WriteLine($"[store] buy {productId}: paid, order {order}");
            onPaid(new Purchase
            {
                orderId = order, purchaseToken = "token." + order,
                receipt = "receipt:" + productId + ":" + order, time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
            });
        }
    }
}
