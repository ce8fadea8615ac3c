/*
 * Saves one serialized game object and the leaderboard data to an XNA storage device, driven frame
 * by frame from Update. After Setup has supplied the type, the load callback and the player,
 * Update asks for a device through the Guide selector, loads once through Load, and then writes
 * any object queued by Save. The selector and message box callbacks run asynchronously. They only
 * change _storage_device and _b_device_opening, which Update checks on later frames. The static
 * Save and SaveAsText overloads write to a plain file path instead and do not use this device
 * state.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace velralix
{
	public class fgSave : fgLib
	{
		/// <summary>
		/// Set by the constructor, so Get returns the most recently built instance, or null before
		/// any exists.
		/// </summary>
		private static fgSave _this = null;
		public static fgSave Get { get { return _this; } }

		/// <summary>
		/// Title, text and button labels for the Guide message box shown when the device
		/// disconnects while a save is pending. DeviceRemovedButtons starts empty.
		/// </summary>
		public string DeviceRemovedTitle = "_device removed";
		public string DeviceRemovedText = "_device removed text";
		public List<string> DeviceRemovedButtons = new List<string>();

		private static string pp = "ssap";
		private static string pepper = "pepper";
		private static int iter = 1;
		private static string vec = "debug@studio.example";
		private const string Filename = "save.sav";
		private const string LeaderboardsFilename = "scores.sav";
		private PlayerIndex _player_index;
		private bool _b_loaded = false;
		
		private object _data_to_save = null;	// not null if pending data to save
		
		private Type _type_to_save = null;		// has setup been run?
		private LoadedCbk _loaded_cbk = null;
		
		private bool _b_device_opening = false;			// currently chosing a device to save to, don't do things while in interim
		private StorageDevice _storage_device = null;	// the active storage device

		public bool Loaded { get { return _b_loaded; } }

		public fgSave(int uo) :
			base(uo)
		{
			_this = this;
			pp += "unknown";
			pepper += "dr";
			iter++;
		}

		/// <summary>
		/// Update does nothing until this runs, because it returns early while the callback or the
		/// type is null. The type is what Load deserializes into.
		/// </summary>
		public void Setup(Type save_type, LoadedCbk cbk, PlayerIndex pi)
		{
			_type_to_save = save_type;
			_loaded_cbk = cbk;
			_player_index = pi;
		}

		public bool IsSetup { get { return _type_to_save != null; } }
		
		/// <summary>
		/// Returns true only when a selector was actually started. It refuses while the Guide is
		/// showing or while an earlier selection has not yet reached StorageSelectedCbk.
		/// </summary>
		private bool _OpenStorageSelector()
		{
			if (Guide.IsVisible || _b_device_opening)
				return false;
			
			try
			{
				_b_device_opening = true;
				StorageDevice.BeginShowSelector(StorageSelectedCbk, null);
			}
			catch (Exception e) // Host full can throw here
			{
				_b_device_opening = false;
			}

			return _b_device_opening;
		}
		
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
						
			// if LOAD
			if (_b_loaded && _data_to_save == null)
				return;
			if (_loaded_cbk == null || _type_to_save == null)
				return;
			if (Guide.IsVisible)
				return;

			// if STORAGE_DEVICE selection
			if (_storage_device == null)
			{
				// Every frame without a device tries to open the selector, and repeated tries are
				// refused while one is already open.
				_OpenStorageSelector();
				return;
			}

			// Load runs once, after a device exists. Save refuses data until then, so the loaded
			// callback always comes before any write.
			if (!_b_loaded)
				Load();
			
			// if SAVE
			if (_data_to_save != null)
			{
				// The device was removed after loading. Warn the player and ask for a new device,
				// and keep the data pending for a later frame.
				if (_storage_device != null && !_storage_device.IsConnected)
				{
					try
					{
						Guide.BeginShowMessageBox(fgGame.Get.DefaultPlayer, DeviceRemovedTitle, DeviceRemovedText, DeviceRemovedButtons, 0, MessageBoxIcon.Warning, DeviceRemovedCbk, null);
						_OpenStorageSelector();
					}
					catch {}
					return;
				}

				StorageContainer container = null;
				try
				{
					IAsyncResult result = _storage_device.BeginOpenContainer(fgGame.Get.GetName(), null, null);
					// Blocks this Update until the container is open.
					result.AsyncWaitHandle.WaitOne();
					container = _storage_device.EndOpenContainer(result);
					result.AsyncWaitHandle.Close();
					// Each file is deleted and created again, so the container holds only the
					// newest save and leaderboards.
					if (container.FileExists(Filename))
						container.DeleteFile(Filename);
	
					_Save(_data_to_save, container.CreateFile(Filename), false);
	
					if (container.FileExists(LeaderboardsFilename))
						container.DeleteFile(LeaderboardsFilename);
					fgGame.Get.SaveLeaderboards(container.CreateFile(LeaderboardsFilename));
	
					container.Dispose();
					// Cleared only on success. After an exception the container is closed, the data
					// stays pending and the save is retried on the next Update.
					_data_to_save = null; // done with save
				}
				catch (Exception e) // Disk full/device not active...
				{
					if (container != null)
						container.Dispose();
				}
			}
		}
			
		public bool Save(object save_data)
		{
			// Only queues the object; Update writes it on a later frame. Returns false before
			// loading has finished or when no device is chosen.
			if (!_b_loaded || _storage_device == null)
				return false;

			_data_to_save = save_data;
			return true;
		}

		// Stream save
		private static bool _Save(object save_data, Stream stream, bool encrypt)
		{
			XmlSerializer s = new XmlSerializer(save_data.GetType());
			// Closes the caller's stream, also when serializing throws.
			try
			{
				s.Serialize(stream, save_data);
			}
			finally
			{
				stream.Close();
			}
			return true;
		}
			
		/// <summary>
		/// Writes only the object's ToString result, as one line, and replaces any existing file.
		/// </summary>
		public static void SaveAsText(object save_data, string filename)
		{
			TextWriter writer;
			writer = File.CreateText(filename);
			writer.WriteLine(save_data.ToString());
			writer.Close();
			writer.Dispose();
		}
		
		public static bool Save(object save_data, string filename)
		{
			return Save(save_data, filename, true);
		}
		
		public static bool Save(object save_data, string filename, bool encrypt)
		{
			try
			{
				// Any failure, whether opening the file or serializing, is returned as false
				// instead of thrown.
				Stream stream = File.Open(filename, FileMode.Create);
				return _Save(save_data, stream, encrypt);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Deserializes with the type given to Setup, so the saved object's type must match it, or
		/// the read fails and is reported as null. _b_loaded is set even when the device is
		/// disconnected, and in that case the callback is not called at all.
		/// </summary>
		private void Load()
		{
			if (_storage_device.IsConnected)
			{
				StorageContainer container = null;
				Stream stream = null;
				try
				{
					IAsyncResult result = _storage_device.BeginOpenContainer(fgGame.Get.GetName(), null, null);
					result.AsyncWaitHandle.WaitOne();
					container = _storage_device.EndOpenContainer(result);
					result.AsyncWaitHandle.Close();
					
					if (container.FileExists(Filename))
					{
						stream = container.OpenFile(Filename,FileMode.Open);
						XmlSerializer s = new XmlSerializer(_type_to_save);
						object o = s.Deserialize(stream);
						_loaded_cbk(o);
						stream.Close();

						// The leaderboards are read only when a main save exists, and only after
						// the callback has received the loaded object.
						if (container.FileExists(LeaderboardsFilename))
							fgGame.Get.LoadLeaderboards(container.OpenFile(LeaderboardsFilename,FileMode.Open));
					}
					else
						_loaded_cbk(null);

					container.Dispose();
				}
				catch (Exception e)
				{
					if (stream != null)
						stream.Close();
					if (container != null)
						container.Dispose();
					// Any failure to open or read reaches the callback as null, the same as having
					// no save.
					_loaded_cbk(null);
				}

			}
			_b_loaded = true;
		}
		
		private void DeviceRemovedCbk(IAsyncResult res)
		{
			int? ret = Guide.EndShowMessageBox(res);
			if (ret != null)
			{
				int buttonPressed = ret.Value;
			}
			// Only the first button, index 0, drops the device and reopens the selector. Any other
			// answer leaves the disconnected device set.
			if (ret == 0)
			{
				_storage_device = null;
				_OpenStorageSelector();
			}
		}
		
		private void StorageSelectedCbk(IAsyncResult res)
		{
			_storage_device = StorageDevice.EndShowSelector(res);
			_b_device_opening = false;
			// A null or disconnected choice leaves no device, so Update opens the selector again.
			if (_storage_device != null && !_storage_device.IsConnected)
				_storage_device = null;
		}
	}
}
