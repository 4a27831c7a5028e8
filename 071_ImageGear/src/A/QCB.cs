/*
 * Tracks one metered feature. N fetches the feature's license from the NBB connector with up to
 * five synchronous tries, subscribes to the connector's events and starts a timer that asks for a
 * fresh license every 300 seconds. T counts transactions only while the feature is initialized and
 * licensed; U sends pending counts asynchronously and V sends them synchronously. Every access to
 * the pending count, the license and the initialized flag locks this instance, and because Monitor
 * is reentrant, T can call U while it already holds the lock.
 */
namespace A
{
	using ImageGear.Core;
	using System;
	using System.Threading;

	internal sealed class QCB
	{
		private const int MaxPendingTransactions = 100;

		private const int UpdateIntervalSeconds = 300;

		private const int MaxAttempts = 5;

		private bool initialized;

		private string meteringId;

		private int pendingTransactions;

		private int failedUpdates;

		private ImGearLicenseFeature featureCode;

		private FBB licenseInfo;

		private MeteredLicensingErrorCode lastError;

		private Timer updateTimer;

		private NBB licensingServiceConnector;

		public QCB(ImGearLicenseFeature featureCode, string meteringId, NBB connector)
		{
			this.initialized = false;
			this.meteringId = meteringId;
			FeatureCode = featureCode;
			LicenseInfo = null;
			LicensingServiceConnector = connector;
		}

		public FBB LicenseInfo
		{
			get
			{
				return this.licenseInfo;
			}

			private set
			{
				this.licenseInfo = value;
			}
		}

		public ImGearLicenseFeature FeatureCode
		{
			get
			{
				return this.featureCode;
			}

			private set
			{
				this.featureCode = value;
			}
		}

		public MeteredLicensingErrorCode LastError
		{
			get
			{
				return this.lastError;
			}

			internal set
			{
				this.lastError = value;
			}
		}

		private Timer UpdateTimer
		{
			get
			{
				return this.updateTimer;
			}

			set
			{
				this.updateTimer = value;
			}
		}

		public NBB LicensingServiceConnector
		{
			get
			{
				return this.licensingServiceConnector;
			}

			set
			{
				this.licensingServiceConnector = value;
			}
		}

		public int M
		{
			get
			{
				QCB l = this;
				Monitor.Enter(l);
				try
				{
					return this.pendingTransactions;
				}
				finally
				{
					Monitor.Exit(l);
				}
			}
		}

		public void N()
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				// Once initialized, N returns here, so the event handlers are never attached
				// twice.
				if (X())
				{
					return;
				}
				FBB fBB = null;
				for (int i = 0; i < MaxAttempts && fBB == null; i++)
				{
					fBB = LicensingServiceConnector.K(this.meteringId);
				}
				LicenseInfo = fBB;
				// When all five attempts fail, the connector's last error is kept here.
				// Initialization still completes below, and the timer retries later.
				if (LicenseInfo == null)
				{
					LastError = LicensingServiceConnector.J;
				}
				SubscribeToConnector();
				ScheduleUpdate();
				this.initialized = true;
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private void SubscribeToConnector()
		{
			LicensingServiceConnector.D += OnLicenseUpdated;
			LicensingServiceConnector.E += OnUsageReported;
		}

		private void OnUsageReported(object sender, YCB e)
		{
		}

		private void OnLicenseUpdated(object sender, ZCB e)
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				// The connector raises updates for every metering id it serves, so events from
				// another connector or for another id are ignored.
				if (sender != LicensingServiceConnector || e.MeteringId != this.meteringId)
				{
					return;
				}
				// A successful update resets the failure count. Failures use a post-increment, so
				// the first five failures compare 0 to 4, and only the sixth in a row, which
				// compares 5, drops the license and restarts the count.
				if (e.LicenseInfo != null)
				{
					LicenseInfo = e.LicenseInfo;
					this.failedUpdates = 0;
				}
				else if (this.failedUpdates++ >= MaxAttempts)
				{
					LicenseInfo = null;
					this.failedUpdates = 0;
				}
				// A new single-shot timer is started after every update, successful or not, which
				// keeps the refresh cycle running.
				ScheduleUpdate();
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private void ScheduleUpdate()
		{
			Timer timer = new Timer(OnUpdateTimer);
			// A period of -1 makes the timer fire only once, after 300 × 1000 = 300000
			// milliseconds.
			bool flag = timer.Change(UpdateIntervalSeconds * 1000, -1);
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				UpdateTimer = timer;
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		private void OnUpdateTimer(object state)
		{
			// The one-argument Timer constructor passes the timer itself as state, so only the
			// current timer is disposed and cleared. The license reply arrives later through
			// OnLicenseUpdated.
			if (state is Timer && (Timer)state == UpdateTimer)
			{
				UpdateTimer.Dispose();
				UpdateTimer = null;
			}
			LicensingServiceConnector.L(this.meteringId);
		}

		public bool T(int count = 1)
		{
			bool result;
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				result = W() && X();
				if (result)
				{
					this.pendingTransactions += count;
					// Sends full batches of 100 until fewer remain. For example, 98 pending plus a
					// count of 5 gives 103, which sends one batch and leaves 3.
					while (this.pendingTransactions >= MaxPendingTransactions)
					{
						U(MaxPendingTransactions);
					}
				}
			}
			finally
			{
				Monitor.Exit(cB);
			}
			return result;
		}

		public void U(int? count = default(int?))
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				int num;
				if (count.HasValue)
				{
					// A count larger than the pending total is capped, so the pending count never
					// goes below zero.
					num = Math.Min(this.pendingTransactions, count.Value);
				}
				else
				{
					num = this.pendingTransactions;
				}
				this.pendingTransactions -= num;
				LicensingServiceConnector.N(this.meteringId, num);
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		public void V()
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				int value = this.pendingTransactions;
				if (value > 0)
				{
					this.pendingTransactions = 0;
					LicensingServiceConnector.M(this.meteringId, value);
				}
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		public bool W()
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				return LicenseInfo != null;
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}

		public bool X()
		{
			QCB cB = this;
			Monitor.Enter(cB);
			try
			{
				return this.initialized;
			}
			finally
			{
				Monitor.Exit(cB);
			}
		}
	}
}
