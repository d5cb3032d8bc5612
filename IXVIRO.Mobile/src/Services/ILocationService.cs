/*
 * Starts and stops location monitoring for one service event and technician, and raises an event
 * carrying the new on/off state.
 */
using System;

namespace IXVIRO.Mobile.Services;
public interface ILocationService
{
    void Start(string ServiceEventId, string TechnicianId);
    void Stop();

    event EventHandler<bool>? LocationMonitoringChanged;
}
