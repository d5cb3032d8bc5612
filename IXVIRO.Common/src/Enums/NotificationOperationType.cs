namespace IXVIRO.Common.Enums;

/// <summary>
/// Indicates the type of operation being performed: Add, Update, Delete, Notify(send).
/// </summary>
public enum NotificationOperationType
{
    /// <summary>
    /// The numeric values follow declaration order, so append new members at the end.
    /// </summary>
    NotifyAdd,
    NotifyUpdate,
    NotifyDelete,
    Notify
}
