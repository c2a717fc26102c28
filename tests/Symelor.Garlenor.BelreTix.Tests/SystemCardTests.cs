using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.BelreTix.Controller;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Xunit;

// The reader's manager and controller are singletons: no two test classes may drive them at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Symelor.Garlenor.BelreTix.Tests
{
    /// <summary>
    /// System cards made through the controller on a blank card, on the reader the reader tests set up.
    /// </summary>
    public sealed class SystemCardTests : IDisposable
    {
        private readonly BelreTixReaderTests _Reader = new BelreTixReaderTests();

        public void Dispose() => _Reader.Dispose();

        [Theory]
        [InlineData(MediaType.ScC1)]
        [InlineData(MediaType.ScC2)]
        public void System_card_presented_again_is_recognised_and_its_configuration_reads_back(MediaType type)
        {
            var controller = BelreTixController.Instance;
            var stamp = new List<byte> { 0x06, 0xF0, 0x01 };
            var configuration = LegicCardConfiguration.GetDefaultLegicCardConfiguration(stamp);
            _Reader.Connect();
            Media blank = controller.GetMedia();
            if (type == MediaType.ScC1)
            {
                controller.CreateScC1(blank, configuration, stamp);
            }
            else
            {
                controller.CreateScC2(blank, configuration, stamp);
            }

            // Taken off the reader and presented again.
            var card = _Reader.Reader.Card;
            _Reader.Reader.Card = null;
            Assert.Null(controller.GetMedia());
            _Reader.Reader.Card = card;
            Media media = controller.GetMedia();

            Assert.Equal(type, media.Type);
            var read = controller.Read<LegicCardConfiguration>(null, media);
            Assert.Equal(configuration.Name, read.Name);
            Assert.Equal(configuration.Segments.Select(x => x.StampData), read.Segments.Select(x => x.StampData));
        }
    }
}
