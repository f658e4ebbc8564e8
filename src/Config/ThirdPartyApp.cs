/*
 * Holds one external application's XML-serialized settings (name, path, parameters, registry
 * location, installed file) plus in-memory install status. Only InstallationState notifies
 * listeners when it changes.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Thirdpartyapp_launcher.Config
{
	public class ThirdPartyApp : INotifyPropertyChanged
	{

		[XmlElement("AppName")]
		public string AppName { get; set; }
		[XmlElement("AppPath")]
		public string AppPath { get; set; }
		[XmlElement("Parameters")]
		public string AppParameters { get; set;}
		/// <summary>
		/// XmlIgnore makes the serializer skip this member, so the XmlElement name is never used.
		/// </summary>
		[XmlIgnore]
		[XmlElement("IsChecked")]
		public bool IsChecked { get; set; }
		[XmlIgnore]
		public bool IsOriginApp { get; set; }
		[XmlIgnore]
		public int ReturnVal { get; set; }

		[XmlIgnore]
		private InstallState _InstallationState;
		[XmlIgnore]
		public InstallState InstallationState
		{
			get
			{
				return _InstallationState;
			}
			set
			{
				_InstallationState = value;
				// Raised only when a handler is attached; the name passed must match the property
				// for bindings to refresh.
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("InstallationState"));
				}
			}
		}
		[XmlIgnore]
		public bool DisableChange { get; set; }
		[XmlElement("RegistryPath")]
		public  string RegistryPath{get;set;}
		[XmlElement("RegistryValue")]
		public string RegistryValue { get; set; }
		[XmlElement("RegistryData")]
		public string RegistryData { get; set; }
		[XmlElement("InstalledFilePath")]
		public String InstalledFilePath { get; set; }




		private bool mIsInstalledSuccess = false;
		[XmlIgnore]
		public bool IsInstalledSuccessFlag
		{
			get
			{
				return mIsInstalledSuccess;
			}
			set
			{
				mIsInstalledSuccess = value;
			}
		}

		[XmlIgnore]
		private System.Windows.Visibility _isVisible = System.Windows.Visibility.Visible;
		/// <summary>
		/// This public property has no XmlIgnore, so the serializer writes it; it starts as
		/// Visible.
		/// </summary>
		public System.Windows.Visibility IsVisible
		{
			get
			{
				 return _isVisible ;
			}
			set
			{
				_isVisible = value;
			}
		}


		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public enum InstallState
		{
			/// <summary>
			/// none is 0, so a new instance reports none until a state is assigned.
			/// </summary>
			none = 0,
			busy,
			done,
			fail
		}

	}

}
