/*
 * Declares one event, InsertTextClicked, which implementers raise for subscribers to handle.
 */
using System;
using Microsoft.Office.Core;

namespace OfficeConnectUI
{
    public interface TaskPaneInterface
    {
        event EventHandler InsertTextClicked;
    }
}
