/*
 * Keeps a server-time clock that counts forward locally each second, raises CurrentTime changes,
 * and resyncs from the server about every five minutes. UpdateClock falls back to local machine
 * time when no BocifModel is current.
 */
using System;
using System.Linq;
using System.Timers;
using LanvoTo.WebTime.DataModels;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class ServerClockViewModel : ViewModel
    {
        private Timer _timer;
        private DateTime _currentTime;
        private Int32 _lastSync;

        public ServerClockViewModel(ViewModel parent) : base(parent)
        {
            _timer = new Timer(1000);
            _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
            _timer.Start();
            this.UpdateClock();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // _lastSync counts ticks since the last sync. It is checked before it is incremented,
            // so after a sync resets it to 0, the next sync happens on the tick that sees 301.
            if (_lastSync > 300)
                this.UpdateClock();
            _currentTime = _currentTime.AddSeconds(1);
            this.RaisePropertyChangedEvent("CurrentTime");
            _lastSync += 1;
        }

        public DateTime CurrentTime
        {
            get { return _currentTime; }
        }

        public void UpdateClock()
        {
            if (BocifModel.Current == null)
            {
                _currentTime = DateTime.Now;
            }
            else
            {
                this.DoAsyncWork(() => BocifModel.Current.ServerTime.GetAll(), e => this.OnUpdateComplete(e));
            }
            
            _lastSync = 0;
        }

        private void OnUpdateComplete(ServerTime[] e)
        {
            // Overwrites the locally counted time with the first returned server time.
            _currentTime = e.First().Time;
            this.RaisePropertyChangedEvent("CurrentTime");
        }
    }
}
