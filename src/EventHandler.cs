/*
 * Shared event signatures with no arguments, with only the sender, or with the sender plus one
 * typed value.
 */
using UnityEngine;

public delegate void GenericEventHandler();
public delegate void SenderEventHandler(object sender);
/// <summary>
/// The args array carries untyped values, so senders and receivers must agree on their order.
/// </summary>
public delegate void ActionEventHandler(object sender, object[] args);
public delegate void BoolEventHandler(object sender, bool value);
public delegate void FloatEventHandler(object sender, float value);
public delegate void IntEventHandler(object sender, int value);
public delegate void ColliderEventHandler(object sender, Collider value);
public delegate void CollisionEventHandler(object sender, Collision value);
public delegate void ObjectEventHandler(object sender, object value);
public delegate void StringEventHandler(object sender, string value);
