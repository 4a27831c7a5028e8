/*
 * Wraps a callout record and exposes its type, anchor X and Y, and line as properties. Each setter
 * writes to the record only when the value differs. It then raises the standard PropertyChanged
 * event and a separate GroupChangedHandler notification carrying a key, the old value and the new
 * value. Reading Line wraps the stored line and subscribes to it, and changes from that wrapper
 * are forwarded only while it still refers to the callout's current line.
 */
using System;
using System.ComponentModel;
using System.Threading;
using AnnotationCollections;
using ImageGear.ART.XML;
using Palettes;
using Resources;

namespace Annotations.Attributes
{
	internal class CalloutViewModel : INotifyPropertyChanged
	{
		internal ImGearARTXMLcallout Callout;

		/// <summary>
		/// Multicast list of group-change handlers; AddChanged and RemoveChanged replace it
		/// atomically instead of locking.
		/// </summary>
		private GroupChangedHandler changed;

		public event PropertyChangedEventHandler PropertyChanged;

		public void AddChanged(GroupChangedHandler handler)
		{
			GroupChangedHandler current = changed;
			GroupChangedHandler previous;
			// Builds the combined list from a snapshot and publishes it only if the field still
			// holds that snapshot. If another thread swapped it first, this retries with the newer
			// list so neither addition is lost.
			do
			{
				previous = current;
				GroupChangedHandler combined = (GroupChangedHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<GroupChangedHandler>(ref changed, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveChanged(GroupChangedHandler handler)
		{
			GroupChangedHandler current = changed;
			GroupChangedHandler previous;
			// Same retry loop as AddChanged; removing a handler that is not registered leaves the
			// list unchanged.
			do
			{
				previous = current;
				GroupChangedHandler remaining = (GroupChangedHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<GroupChangedHandler>(ref changed, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void OnChanged(string key, object oldValue, object newValue)
		{
			if (changed != null)
			{
				changed(this, new PropertyChangeArgs(key, oldValue, newValue));
			}
		}

		public Rotation Type
		{
			get
			{
				return (Rotation)Callout.Type;
			}
			set
			{
				if (Callout.Type != (int)value)
				{
					// The old value is captured before the write so both notifications reflect a
					// real transition.
					Rotation oldValue = Type;
					Callout.Type = (int)value;
					OnPropertyChanged(ResourceStrings.EX());
					OnChanged(ResourceStrings.EX(), oldValue, value);
				}
			}
		}

		public int X
		{
			get
			{
				return Callout.X;
			}
			set
			{
				if (Callout.X != value)
				{
					int oldValue = X;
					Callout.X = value;
					OnPropertyChanged(ResourceStrings.Re());
					OnChanged(ResourceStrings.Re(), oldValue, value);
				}
			}
		}

		public int Y
		{
			get
			{
				return Callout.Y;
			}
			set
			{
				if (Callout.Y != value)
				{
					int oldValue = Y;
					Callout.Y = value;
					OnPropertyChanged(ResourceStrings.DV());
					OnChanged(ResourceStrings.DV(), oldValue, value);
				}
			}
		}

		public LineAnnotation Line
		{
			get
			{
				// Every read wraps and subscribes again; when WrapLine gives null, nothing is
				// subscribed and null is returned.
				LineAnnotation line = ArtPageConverter.WrapLine(Callout.Line);
				if (line != null)
				{
					line.PropertyChanged += new PropertyChangedEventHandler(OnLinePropertyChanged);
					line.AddChangeHandler(new GroupChangedHandler(OnLineChanged));
				}
				return line;
			}
			set
			{
				ImGearARTXMLline lineXml = ArtPageConverter.ToLineXml(value);
				// Compared by reference, not by contents.
				if ((object)Callout.Line != (object)lineXml)
				{
					LineAnnotation oldValue = Line;
					Callout.Line = lineXml;
					OnPropertyChanged(ResourceStrings.RF());
					OnChanged(ResourceStrings.RF(), oldValue, value);
				}
			}
		}

		private void OnLinePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Wrappers from earlier reads stay subscribed, so this reference check drops events
			// from any wrapper whose line was since replaced.
			if ((object)((LineAnnotation)sender).line == (object)Callout.Line)
			{
				OnPropertyChanged(ResourceStrings.RF());
			}
		}

		private void OnLineChanged(object sender, PropertyChangeArgs e)
		{
			if ((object)((LineAnnotation)sender).line == (object)Callout.Line)
			{
				OnChanged(ResourceStrings.Rf() + e.PropertyName, e.Key, e.Value);
			}
		}

		/// <summary>
		/// Shares the given record, so setters modify it directly.
		/// </summary>
		internal CalloutViewModel(ImGearARTXMLcallout callout)
		{
			Callout = callout;
		}

		public CalloutViewModel(Rotation type, int anchorPointX, int anchorPointY)
		{
			Callout = ArtPageConverter.CreateCalloutXml((int)type, anchorPointX, anchorPointY);
		}

		public CalloutViewModel(Rotation type, int anchorPointX, int anchorPointY, LineAnnotation line)
		{
			Callout = ArtPageConverter.CreateCalloutXmlWithLine((int)type, anchorPointX, anchorPointY, line);
		}
	}
}
