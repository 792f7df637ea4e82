/*
 * Publishes events to handlers held through WeakReference, so subscribing does not keep a handler
 * alive. Raise invokes the live handlers and drops entries whose targets have been collected.
 * Unsubscribe removes the first entry whose handler compares equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTra;

public class WeakEventManager<TEventArgs> where TEventArgs : EventArgs
{
    private readonly List<WeakReference> _subscribers = new List<WeakReference>();

    /// <summary>
    /// Subscribing the same handler twice adds two entries, so it runs twice per Raise.
    /// </summary>
    public void Subscribe(EventHandler<TEventArgs> eventHandler)
    {
        var weakRef = new WeakReference(eventHandler);
        _subscribers.Add(weakRef);
    }

    public void Raise(object sender, TEventArgs e)
    {
        // Create a copy of the list to prevent modification during enumeration
        var subscribersCopy = _subscribers.ToList();
        
        foreach (var weakRef in subscribersCopy)
        {
            // If the target is collected between IsAlive and Target, the cast yields null and the
            // null-conditional call skips it.
            if (weakRef.IsAlive)
            {
                (weakRef.Target as EventHandler<TEventArgs>)?.Invoke(sender, e);
            }
            else
            {
                // Removal goes to the live list while the loop iterates the copy.
                _subscribers.Remove(weakRef);
            }
        }
    }

    public void Unsubscribe(EventHandler<TEventArgs> eventHandler)
    {
        // Delegate == compares target and method, so a separate but equal delegate instance also
        // matches. Only one entry is removed per call.
        var weakRef = _subscribers.FirstOrDefault(wr => wr.Target as EventHandler<TEventArgs> == eventHandler);
        if (weakRef != null)
        {
            _subscribers.Remove(weakRef);
        }
    }
}
