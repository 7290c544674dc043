/*
 * Lists the emotes: None, the default, and Cheer.
 */
namespace Player {
    public enum PlayerEmote {
        None,
        Cheer,
    }
}
