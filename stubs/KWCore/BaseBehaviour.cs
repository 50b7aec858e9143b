// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using UnityEngine;

namespace KWCore.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
    }
}
