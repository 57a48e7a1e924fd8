/*
 * Feeds both scanner barcodes into BarcodeScannerService, calls ProcessManualMode and collects
 * whatever ValidScanReceived or InValidScanReceived raises. Process clears the shared list before
 * each round, so a test sees only that round's events. The scanner instance keeps its own state
 * between rounds, which the test of a code read earlier by scanner 2 relies on.
 */
using System;
using System.Collections.Generic;
using TrayWasher.Interfaces;
using TrayWasher.Models.Events;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    /// <summary>
    /// The pairing rules of BarcodeScannerService, driven as the Process button drives them.
    /// </summary>
    public class PairingRulesTests
    {
        private readonly IBarcodeScannerService _scanner = new BarcodeScannerService(new LogService());
        private readonly List<EventArgs> _raised = new List<EventArgs>();

        public PairingRulesTests()
        {
            _scanner.ValidScanReceived += (sender, e) => _raised.Add(e);
            _scanner.InValidScanReceived += (sender, e) => _raised.Add(e);
        }

        private List<EventArgs> Process(string scanner1Barcode, string scanner2Barcode)
        {
            _raised.Clear();
            _scanner.Scanner1BarCode = scanner1Barcode;
            _scanner.Scanner2BarCode = scanner2Barcode;
            _scanner.ProcessManualMode();
            // The returned list is the shared field, so a later Process call clears what an
            // earlier caller holds.
            return _raised;
        }

        [Fact]
        public void EqualNineDigitCodesAreValid()
        {
            var valid = Assert.IsType<ValidScanReceivedEventArgs>(Assert.Single(Process("123456789", "123456789")));

            Assert.Equal("123456789", valid.Barcode);
        }

        /// <summary>
        /// Each row breaks one rule: NOREAD on either side gives No Read, two different nine-digit
        /// codes give Mismatch, and eight digits or a letter in a nine-character code give Invalid.
        /// </summary>
        [Theory]
        [InlineData("NOREAD", "123456789", "No Read")]
        [InlineData("123456789", "NOREAD", "No Read")]
        [InlineData("123456789", "987654321", "Mismatch")]
        [InlineData("12345678", "12345678", "Invalid")]
        [InlineData("12345678A", "12345678A", "Invalid")]
        public void ABrokenRuleGivesItsStatus(string scanner1Barcode, string scanner2Barcode, string status)
        {
            var invalid = Assert.IsType<InvalidScanReceivedEventArgs>(Assert.Single(Process(scanner1Barcode, scanner2Barcode)));

            Assert.Equal(status, invalid.Status);
        }

        [Fact]
        public void TheSuffixAfterABackslashIsScrubbed()
        {
            // Different suffixes after the backslash still pair, because only the part before it,
            // 123456789, is compared and reported.
            var valid = Assert.IsType<ValidScanReceivedEventArgs>(Assert.Single(Process("123456789\\A1", "123456789\\B2")));

            Assert.Equal("123456789", valid.Barcode);
        }

        [Fact]
        public void ACodeThatScanner2ReadEarlierMatches()
        {
            // Its result is ignored; the round only leaves 222222222 recorded as scanner 2's read.
            Process("111111111", "222222222");

            // Scanner 1 now reads 222222222, which scanner 2 read last round, so it pairs even
            // though scanner 2 now reads 333333333.
            var valid = Assert.IsType<ValidScanReceivedEventArgs>(Assert.Single(Process("222222222", "333333333")));

            Assert.Equal("222222222", valid.Barcode);
        }

        [Fact]
        public void NothingIsRaisedUntilBothSidesHaveACode()
        {
            // An empty scanner 2 code raises neither event, not even No Read.
            Assert.Empty(Process("123456789", ""));
        }
    }
}
