/*
 * Pairs a username with a score, and both are stored as strings.
 */
using UnityEngine;

public class MyClass
{
    public string username;
    public string score;
}
