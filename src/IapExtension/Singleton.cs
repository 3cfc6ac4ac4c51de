/*
 * Gives the IapExtension classes UnitySingleton's find-or-create Instance unchanged.
 */
using UnityEngine;
using Framework;

namespace IapExtension
{
    public class Singleton<T> : UnitySingleton<T> where T : MonoBehaviour
    {
    }
}
