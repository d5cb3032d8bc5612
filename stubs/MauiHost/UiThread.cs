// Stand-in for the phone's UI thread: one thread that runs the app's work in order, with a
// synchronization context so awaits come back to it, and the MAUI dispatcher over it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    readonly HostLog _log;
    int _busy;

    public UiThread(HostLog log)
    {
        _log = log;
        _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    /// <summary>True while work is queued or running.</summary>
    public bool IsBusy => Volatile.Read(ref _busy) > 0;

    public DateTime LastActivityUtc { get; private set; } = DateTime.UtcNow;

    public bool IsUiThread => Thread.CurrentThread == _thread;

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var work in _queue.GetConsumingEnumerable())
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                // An exception the app leaves unhandled is printed; the phone stays up.
                _log.Write($"[phone] unhandled exception: {ex}");
            }
            finally
            {
                LastActivityUtc = DateTime.UtcNow;
                Interlocked.Decrement(ref _busy);
            }
        }
    }

    public void Enqueue(Action work)
    {
        Interlocked.Increment(ref _busy);
        LastActivityUtc = DateTime.UtcNow;
        _queue.Add(work);
    }

    /// <summary>Runs the work on the UI thread and waits for it, including what it awaits first.</summary>
    public Task RunAsync(Func<Task> work)
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Enqueue(async () =>
        {
            try { await work(); done.TrySetResult(); }
            catch (Exception ex) { done.TrySetException(ex); }
        });
        return done.Task;
    }

    public T Invoke<T>(Func<T> work)
    {
        if (IsUiThread) return work();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Enqueue(() =>
        {
            try { done.TrySetResult(work()); }
            catch (Exception ex) { done.TrySetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    // SynchronizationContext
    public override void Post(SendOrPostCallback d, object? state) => Enqueue(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => { d(state); return 0; });

    public override SynchronizationContext CreateCopy() => this;

    // IDispatcher
    public bool IsDispatchRequired => !IsUiThread;

    public bool Dispatch(Action action) { Enqueue(action); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref _busy);
        _ = Task.Delay(delay).ContinueWith(_ => { Enqueue(action); Interlocked.Decrement(ref _busy); });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    // IDispatcherProvider: there is one UI thread, whichever thread asks.
    public IDispatcher? GetForCurrentThread() => this;

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        System.Threading.Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ => ui.Enqueue(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
