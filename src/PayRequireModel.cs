/*
 * Holds which currency a payment request uses, coin or gem, with coin as the default.
 */
using UnityEngine;

public class PayRequireModel
{    
    public enum PayMode{
        Coin,
        Gem
    }

    public PayMode mode;
    public PayRequireModel(PayMode mode = PayMode.Coin)
    {
        this.mode = mode;
    }
}
