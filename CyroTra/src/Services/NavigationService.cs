/*
 * Keeps one page instance per EnumNavPageIdx value and shows it in a WPF Frame. Navigate builds a
 * page on its first request through a registered factory, caches it, and reuses that instance
 * later, so the ChatServiceProvider passed on later calls is ignored. The message methods reach
 * only pages already created that implement IAINotifiablePage, and silently drop the message
 * otherwise.
 */
using CyroTra.Pages;
using System;
using System.Windows.Controls;
using System.Collections.Generic;

namespace CyroTra.Services;

public class NavigationService
{
    public Frame MainFrame
    {
        get => _mainFrame;
        set
        {
            // Assigning a different frame clears that new frame's back stack, because ClearHistory
            // reads _mainFrame after the assignment. Assigning the same frame keeps its history.
            if (_mainFrame == value) return;

            _mainFrame = value;

            ClearHistory();
        }
    }

    /// <summary>
    /// Lazy wraps the factory delegate, not the page. The page itself is built in Navigate and kept
    /// in _cachedPages.
    /// </summary>
    private readonly Dictionary<EnumNavPageIdx, Lazy<Func<CyroTra.ChatUI.ChatServiceProvider, Page>>> _lazyPageFactories = new()
    {
        [EnumNavPageIdx.WritingSquareIdx] = new (() => args => new WritingSquarePage(args)),
        [EnumNavPageIdx.WritingChatIdx] = new (() => args => new WritingChatPage(args)),
        [EnumNavPageIdx.FastLayoutIdxV2] = new (() => args => new FastLayoutPageV2(args)),
        [EnumNavPageIdx.LayoutChatIdx] = new (() => args => new FastLayoutChatPage(args)),
        [EnumNavPageIdx.LayoutSquareIdx] = new (() => args => new FastLayoutSquarePage(args)),
    };

    private readonly Dictionary<EnumNavPageIdx, Page> _cachedPages = [];

    private Frame _mainFrame;

    public void Navigate(EnumNavPageIdx step, CyroTra.ChatUI.ChatServiceProvider parameter)
    {
        if (_cachedPages.TryGetValue(step, out var cachedPage))
        {
            // Without a frame, a cached page is not shown. Navigation is also skipped when the
            // cached page is already the frame's content.
            if (_mainFrame is null) return;
            if (_mainFrame.Content?.Equals(cachedPage) == true) return;

            _mainFrame.Navigate(cachedPage);
            return;
        }

        if (_lazyPageFactories.TryGetValue(step, out var pageFactory))
        {
            var newPage = pageFactory.Value(parameter);
            // The page is cached even when no frame is set, so a later call made with a frame
            // shows this same instance.
            _cachedPages[step] = newPage;
            _mainFrame?.Navigate(newPage);
        }
        else
        {
            Console.WriteLine($"[NavigationService] No factory registered for: {step}");
        }
    }

    public void AIPanelMessageDispatcher(EnumNavPageIdx step, object message)
    {
        if (_cachedPages.TryGetValue(step, out var messageReceiver) && messageReceiver is IAINotifiablePage notifiablePage)
        {
            // Any message of another type throws InvalidCastException here.
            notifiablePage.AIPanelMessageDispatcher((FuncIdChatSendToAIPanelArgs)message);
        }
    }

    public void RefreshPageUIAsync(EnumNavPageIdx step, object message)
    {
        if (_cachedPages.TryGetValue(step, out var messageReceiver) && messageReceiver is IAINotifiablePage notifiablePage)
        {
            notifiablePage.RefreshPageUIAsync(message);
        }
    }


    public void GoBack()
    {
        if (_mainFrame?.CanGoBack == true)
        {
            _mainFrame.GoBack();
        }
    }

    public void GoForward()
    {
        if (_mainFrame?.CanGoForward == true)
        {
            _mainFrame.GoForward();
        }
    }

    public bool CanGoBack => _mainFrame?.CanGoBack == true;

    public bool CanGoForward => _mainFrame?.CanGoForward == true;

    public void ClearHistory()
    {
        if (_mainFrame is null) return;

        // Only back entries are removed, and forward history stays.
        while (_mainFrame.CanGoBack)
        {
            _mainFrame.RemoveBackEntry();
        }
    }
}
