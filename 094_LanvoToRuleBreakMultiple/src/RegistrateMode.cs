/*
 * Four break registration modes, given display texts by the settings editor.
 */
namespace LanvoTo.Rule.Break.Multiple {
    public enum RegistrateMode {
        Required,
        Optional,
        NotAllowed,
        OptionalBreak
    }
}
