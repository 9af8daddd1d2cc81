using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Boom3D.Controls;
using Boom3D.Data;
using Boom3D.RadioApp;
using Boom3D.RadioApp.Data;
using Xunit;

namespace Boom3D.Tests
{
    /// <summary>
    /// The data access classes against a fresh database file in a temp folder per test.
    /// </summary>
    [Collection("Database")]
    public class DataTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Boom3DDataTests-" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            DataAccess.DatabasePath = Path.Combine(_folder, "Boom 3D", "Boom3D.sqlite");
            DataAccess.InitializeDatabase();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static Collection<string> Bands(double first) =>
            new Collection<string>(Enumerable.Range(0, 31).Select(i => (first + i).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)).ToList());

        [Fact]
        public void InitializeDatabase_KeepsRowsWhenRunAgain()
        {
            new OutputDevicesDataAccess().Add(new OutputDevicesModel { Guid = "dev", OutputDeviceTypeId = "1" });

            DataAccess.InitializeDatabase();

            Assert.Equal("1", new OutputDevicesDataAccess().Get("dev").OutputDeviceTypeId);
            Assert.True(File.Exists(DataAccess.ConnectionString));
        }

        [Fact]
        public void OutputDevice_TypeIsStoredPerDeviceAndReplaced()
        {
            IDataProvider<OutputDevicesModel, int> devices = new OutputDevicesDataAccess();

            Assert.Null(devices.Get("{speaker}"));

            devices.Add(new OutputDevicesModel { Guid = "{speaker}", OutputDeviceTypeId = "0" });
            devices.Add(new OutputDevicesModel { Guid = "{headphones}", OutputDeviceTypeId = "2" });
            devices.Add(new OutputDevicesModel { Guid = "{speaker}", OutputDeviceTypeId = "1" });

            Assert.Equal("1", devices.Get("{speaker}").OutputDeviceTypeId);
            Assert.Equal("2", devices.Get("{headphones}").OutputDeviceTypeId);
        }

        [Fact]
        public void EqualizerPreset_SavedFirstRefusedTwiceAndReplaced()
        {
            var equalizer = EqualizerDataAccess.Instance;

            Assert.Equal(1, equalizer.AddRow(1025, "Rock", Bands(-3)));
            equalizer.IncrementCustomSortIndex("Rock");
            Assert.Equal(1, equalizer.AddRow(1026, "Jazz", Bands(1)));
            equalizer.IncrementCustomSortIndex("Jazz");
            // A taken title stores nothing, which is how the caller learns to ask.
            Assert.Equal(0, equalizer.AddRow(1027, "Rock", Bands(5)));

            var presets = DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer ORDER BY CustomSortIndex");
            Assert.Equal(new[] { "Jazz", "Rock" }, presets.Select(p => p.Title));
            var rock = presets[1];
            Assert.Equal(1025, rock.EQIndex);
            Assert.True(rock.IsChanged);
            Assert.Equal(Enumerable.Range(0, 31).Select(i => -3.0 + i), rock.Values);

            Assert.Equal(1, EqualizerDataAccess.UpdateValues("Rock", Bands(2.5)));
            Assert.Equal(0, EqualizerDataAccess.UpdateValues("Pop", Bands(2.5)));
            rock = DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer WHERE Title = 'Rock'").Single();
            Assert.Equal(2.5, rock.S1);
            Assert.Equal(32.5, rock.S31);
        }

        [Fact]
        public void AutomaticEQ_AddsAndUpdatesThePresetOfAnApplication()
        {
            var automaticEQ = AutomaticEQDataAccess.Instance;

            automaticEQ.AddRow(new AutomaticEQModel { ApplicationName = "Player", EQTitle = "Rock" });
            automaticEQ.UpdateRow(new AutomaticEQModel { ApplicationName = "Player", EQTitle = "Jazz" });
            automaticEQ.UpdateRow(new AutomaticEQModel { ApplicationName = "Browser", EQTitle = "Pop" });

            var pairs = automaticEQ.ReadData().ToDictionary(r => r.ApplicationName, r => r.EQTitle);
            Assert.Equal(2, pairs.Count);
            Assert.Equal("Jazz", pairs["Player"]);
            Assert.Equal("Pop", pairs["Browser"]);
        }

        [Fact]
        public void RadioSearchHistory_KeepsEachTextOnceUntilCleared()
        {
            var history = RadioSearchHistoryDataAccess.Instance;
            var collection = new ObservableCollection<RadioSearchHistory>();
            history.LoadRadioSearchHistory(collection);

            history.AddRadioSearchHistory("jazz", collection);
            history.AddRadioSearchHistory("rock", collection);
            history.AddRadioSearchHistory("jazz", collection);

            Assert.Equal(new[] { "jazz", "rock" }, collection.Select(h => h.Title));
            history.ClearRadioSearchHisory();
            history.LoadRadioSearchHistory(collection);
            Assert.Empty(collection);
        }
    }
}
