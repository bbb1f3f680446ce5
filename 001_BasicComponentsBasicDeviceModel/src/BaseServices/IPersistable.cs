using System;

namespace BasicComponents.BaseServices
{
    /// <summary>
    /// An object whose content can be saved to and restored from a string.
    /// </summary>
    public interface IPersistable
    {
        /// <summary>
        /// Raised when the content has changed since the dirty state was last cleared.
        /// </summary>
        event EventHandler ContentDirty;

        /// <summary>
        /// Unique Id (in the application) of the object to persist.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Indicates if something was changed since the flag was cleared.
        /// </summary>
        bool IsContentDirty { get; }

        /// <summary>
        /// Restores the saved state.
        /// </summary>
        void LoadContentFromString(string data);

        /// <summary>
        /// Clears the dirty state.
        /// </summary>
        void ResetDirty();

        /// <summary>
        /// Saves the persisted elements.
        /// </summary>
        string SaveContentToString();
    }
}
