/*
 * Serializable containers for an array of string key/value pairs, left null until assigned.
 */
using System;

[Serializable]
public class CNShortcutWords
{
    public KeyValue[] Kvs = null;
}

[Serializable]
public class KeyValue
{
    public string K;
    public string V;
}
