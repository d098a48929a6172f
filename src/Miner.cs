/*
 * Declares a Unity component whose update and mining methods have empty bodies.
 */
using UnityEngine;

public class Miner : MonoBehaviour
{
    
    void Update()
    {

    }

    void Mine(Collider collider, int triangleIndex)
    {
    }
}
