/*
 * Attribute that gives a field or property an integer order.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class OrderAttribute : Attribute
{
    public int Order;

    public OrderAttribute(int order)
    {
        Order = order;
    }
}
