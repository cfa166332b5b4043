/*
 * Declares a generic contract that exposes a main key of type MK and a sub key of type SK.
 */
using UnityEngine;

namespace GameLib
{
    public interface DictionaryClass<MK, SK>
    {
        MK GetMainKey();
        SK GetSubKey();
    }
}
