/*
 * Three variable kinds used by localization: Game, UI and Char.
 */
using System;

namespace Ibis.Localization
{
    public enum VariableType
    {
        Game,
        UI,
        Char,
    }
}
