/*
 * Tests the static AAMVA Parser, whose calls share state: Initialise must come before ParseAAMVA.
 * Each test that initialises calls Shutdown right after parsing, so the refusal test finds the
 * parser uninitialised. Cases cover a PDF417 barcode text, a three-track magnetic stripe, three
 * malformed inputs and a parse before Initialise.
 */
using System.Linq;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Modules;
using Xunit;

namespace SDK.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// The header digits "636014090102" hold IIN 636014, AAMVA version 09, jurisdiction version
        /// 01 and 2 entries, as asserted below; DBC2 is read as Female.
        /// </summary>
        const string Barcode = "@\n\u001e\rANSI 636014090102DL00410120ZC01610010DLDAQD1234567\nDCSPUBLIC\nDACJOHN\nDBB01311990\nDBC2\nDAJCA\r";
        /// <summary>
        /// Three tracks. The first %...? track holds state, city, name and street. The ;...? track
        /// holds IIN 636014 and number 1234567, then after "=" the expiry 2905 and date of birth
        /// 19900131. The last %...? track holds postal code, class, restriction, sex code 1, height
        /// 511, weight 170, hair and eyes.
        /// </summary>
        const string Stripe = "%CASACRAMENTO^PUBLIC$JOHN$Q^100 MAIN ST^?;6360141234567=290519900131?%0195814      C SAFETY        1511170BRNBLU?";

        static string Value(AAMVAData data, string strID)
        {
            // Only the first DataElementCount entries count, and Single throws if the ID is
            // missing or repeated.
            return data.DataElements.Take(data.DataElementCount).Single(e => e.ID == strID).Value;
        }

        [Fact]
        public void ParseAAMVA_ReadsABarcode()
        {
            ParserSettings settings = new ParserSettings();
            Assert.Equal(ErrorCode.ERROR_NONE, Parser.Initialise(".", ref settings));

            Assert.Equal(ErrorCode.ERROR_NONE, Parser.ParseAAMVA(Barcode, Parser.AAMVADataSource.AAMVA_DS_Barcode, out AAMVAData data));
            Parser.Shutdown();

            // FileType keeps the trailing space of "ANSI ".
            Assert.Equal("ANSI ", data.FileType);
            Assert.Equal("636014", data.IIN);
            Assert.Equal(9, data.AAMVAVersion);
            Assert.Equal(1, data.JurisdictionVersion);
            Assert.Equal(2, data.NumberOfEntries);
            Assert.Equal("Female", data.Sex);
            Assert.Equal(6, data.DataElementCount);
            Assert.Equal("D1234567", Value(data, "DAQ"));
            Assert.Equal("PUBLIC", Value(data, "DCS"));
            Assert.Equal("01311990", Value(data, "DBB"));
        }

        [Fact]
        public void ParseAAMVA_ReadsTheThreeTracksOfAStripe()
        {
            ParserSettings settings = new ParserSettings();
            Parser.Initialise(".", ref settings);

            Assert.Equal(ErrorCode.ERROR_NONE, Parser.ParseAAMVA(Stripe, Parser.AAMVADataSource.AAMVA_DS_MagStripe, out AAMVAData data));
            Parser.Shutdown();

            Assert.Equal("636014", data.IIN);
            Assert.Equal("Male", data.Sex);
            Assert.Equal("CA", Value(data, "DAJ"));
            Assert.Equal("SACRAMENTO", Value(data, "DAI"));
            Assert.Equal("PUBLIC", Value(data, "DCS"));
            Assert.Equal("JOHN", Value(data, "DAC"));
            Assert.Equal("Q", Value(data, "DAD"));
            Assert.Equal("100 MAIN ST", Value(data, "DAG"));
            Assert.Equal("1234567", Value(data, "DAQ"));
            Assert.Equal("2905", Value(data, "DBA"));
            Assert.Equal("19900131", Value(data, "DBB"));
            Assert.Equal("95814", Value(data, "DAK"));
            Assert.Equal("C", Value(data, "DCA"));
            Assert.Equal("SAFETY", Value(data, "DCB"));
            Assert.Equal("511", Value(data, "DAU"));
            Assert.Equal("170", Value(data, "DAW"));
            Assert.Equal("BRN", Value(data, "DAZ"));
            Assert.Equal("BLU", Value(data, "DAY"));
        }

        [Theory]
        [InlineData("NOT AAMVA TEXT", Parser.AAMVADataSource.AAMVA_DS_Barcode)]
        [InlineData("@\n\u001e\rANSI 6360140901", Parser.AAMVADataSource.AAMVA_DS_Barcode)]
        [InlineData(Barcode, Parser.AAMVADataSource.AAMVA_DS_MagStripe)]
        public void ParseAAMVA_MalformedTextGivesAnErrorAndADefaultAAMVAData(string strText, Parser.AAMVADataSource eSource)
        {
            ParserSettings settings = new ParserSettings();
            Parser.Initialise(".", ref settings);

            ErrorCode err = Parser.ParseAAMVA(strText, eSource, out AAMVAData data);
            Parser.Shutdown();

            Assert.Equal(ErrorCode.ERROR_INVALID_DATA, err);
            // A failed parse leaves data at its default: no element array and a count of 0.
            Assert.Null(data.DataElements);
            Assert.Equal(0, data.DataElementCount);
        }

        [Fact]
        public void ParseAAMVA_BeforeInitialise_IsRefused()
        {
            // No Initialise has run here, so the call is refused and data keeps its default, with
            // a null IIN.
            Assert.Equal(ErrorCode.ERROR_NOT_INITIALISED, Parser.ParseAAMVA(Barcode, Parser.AAMVADataSource.AAMVA_DS_Barcode, out AAMVAData data));
            Assert.Null(data.IIN);
        }
    }
}
