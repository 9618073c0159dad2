/*
 * Calls BusinessLayer's lookups, checks, counts and MultiOperation and compares each result with
 * the rows the tests expect to find in the database. Table results are turned into string arrays
 * by Column, so ids, names and plates compare as text in row order; counts come back as strings
 * and checks as booleans. MultiOperationInsertsUpdatesAndDeletes changes tblMap, deleting the Goa
 * row along the way, and ends by inserting that row again so that MapPlacesOfAState can still find
 * Panaji.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Xunit;

public class BusinessLayerTests : StandInTest
{
    readonly BusinessLayer bl = new BusinessLayer();

    /// <summary>
    /// Convert.ToString gives text for every cell, e.g. a pkBookingId of 1 becomes "1", and a
    /// DBNull cell becomes "".
    /// </summary>
    static string[] Column(DataTable table, string name)
    {
        return table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[name])).ToArray();
    }

    [Fact]
    public void CarIsBookedOnlyBetweenPickupAndDropOfAPaidBooking()
    {
        // True means booked: car 1 is left out of the free cars of 12/12/2026 below, yet it is
        // free on 16/12/2026, and car 2 is free on 21/12/2026.
        Assert.True(bl.checkCarStatus("12/12/2026", "1"));
        Assert.False(bl.checkCarStatus("16/12/2026", "1"));
        Assert.False(bl.checkCarStatus("21/12/2026", "2"));
        // Text that is not a dd/mm/yyyy date makes the database's date conversion fail, and that
        // message reaches the caller inside the exception.
        Assert.Contains("Conversion failed", Assert.ThrowsAny<Exception>(() => bl.checkCarStatus("tomorrow", "1")).Message);
    }

    [Fact]
    public void FreeCarsOfACityOnADate()
    {
        Assert.Equal(new[] { "GA-01-2222" }, Column(bl.searchCarByDate("12/12/2026", "1", "0"), "PlateNumber"));
        // On 16/12/2026 no booking holds either car of city 1, so both come back.
        Assert.Equal(2, bl.searchCarByDate("16/12/2026", "1", "0").Rows.Count);
    }

    [Fact]
    public void CarLists()
    {
        Assert.Equal(new[] { "GA-01-1111", "GA-01-2222" }, Column(bl.carCollection("0"), "PlateNumber"));
        Assert.Equal(new[] { "GA-02-3333" }, Column(bl.searchCarCollection("2", "1"), "PlateNumber"));
        var car = bl.getCarById("1").Rows[0];
        Assert.Equal("Innova SUV Panaji", car["ModelName"] + " " + car["CarType"] + " " + car["CityName"]);
        Assert.Equal(0, bl.getCarById("3").Rows.Count);
    }

    [Fact]
    public void CarSearchWithCounts()
    {
        Assert.Equal("2", bl.TotalCarsCount());
        // The lowercase term "suv" still matches the car type SUV, so the search ignores case.
        Assert.Equal("1", bl.SearchedCarsCount("suv"));
        Assert.Equal(new[] { "GA-01-2222" }, Column(bl.SearchCar("city"), "PlateNumber"));
    }

    [Fact]
    public void OneBookingByIdOrTransaction()
    {
        var booking = bl.getBookingDetailById("1").Rows[0];
        // PickupDate comes back as the text 10/12/2026, while BookingDate is compared as a
        // DateTime below, so the two columns arrive as different types.
        Assert.Equal("Asha Completed 10/12/2026", booking["FName"] + " " + booking["TransactionStatus"] + " " + booking["PickupDate"]);
        Assert.Equal(new DateTime(2026, 12, 1), booking["BookingDate"]);
        Assert.Equal(new[] { "2" }, Column(bl.getBookingDetailByTranId("TXN2"), "pkBookingId"));
    }

    [Fact]
    public void BookingsByStatusLeaveOutStatusZeroFromAll()
    {
        // "All" gives bookings 1 and 2 but leaves out booking 3, which is the only booking that
        // the status "0" returns.
        Assert.Equal(new[] { "1", "2" }, Column(bl.getBookingDetail("All"), "pkBookingId"));
        Assert.Equal(new[] { "3" }, Column(bl.getBookingDetail("0"), "pkBookingId"));
    }

    [Fact]
    public void BookingSearchWithCounts()
    {
        Assert.Equal("3", bl.TotalBookingCount());
        // The uppercase "RAVI" matches two bookings, so this search also ignores case.
        Assert.Equal("2", bl.SearchedBookingCount("RAVI"));
        Assert.Equal(new[] { "1" }, Column(bl.SearchBooking("+91 9800000001"), "pkBookingId"));
    }

    [Fact]
    public void BookingChecks()
    {
        Assert.True(bl.checkIsCancelBooking("2"));
        Assert.False(bl.checkIsCancelBooking("1"));
        Assert.True(bl.checkPaymentStatus("1"));
        Assert.False(bl.checkPaymentStatus("2"));
        Assert.True(bl.checkMyBooking("asha@mail.example", "1"));
        Assert.False(bl.checkMyBooking("asha@mail.example", "2"));
    }

    [Fact]
    public void MapPlacesOfAState()
    {
        Assert.Equal(new[] { "Panaji" }, Column(bl.getMapdata("Goa"), "Place"));
    }

    [Fact]
    public void States()
    {
        Assert.Equal(new[] { "Goa", "Kerala" }, Column(bl.stateCollection("0"), "StateName"));
        Assert.Equal(new[] { "Kerala" }, Column(bl.getStateById("2"), "StateName"));
        Assert.Equal("2", bl.CityCount("1"));
        // "0" means no city row refers to state 2, Kerala.
        Assert.Equal("0", bl.checkStatedependency("tblCity", "fkStateId", "2"));
    }

    [Fact]
    public void Cities()
    {
        Assert.Equal(new[] { "Goa", "Goa" }, Column(bl.cityCollection("0"), "StateName"));
        Assert.Equal(new[] { "Margao" }, Column(bl.getCityById("2"), "CityName"));
        // Unlike the other lookups, getCityByState takes the state id as an int.
        Assert.Equal(new[] { "Panaji", "Margao" }, Column(bl.getCityByState(1), "CityName"));
        Assert.Equal("2", bl.CarCount("1"));
    }

    [Fact]
    public void CarTypes()
    {
        Assert.Equal(new[] { "SUV", "Sedan" }, Column(bl.CarTypeCollection("0"), "CarType"));
        Assert.Equal(new[] { "Sedan" }, Column(bl.getCarTypeById("2"), "CarType"));
        Assert.Equal("1", bl.CarTypeCount("1"));
    }

    [Fact]
    public void CarModels()
    {
        Assert.Equal(new[] { "Innova", "City" }, Column(bl.modelCollection("0"), "ModelName"));
        Assert.Equal(new[] { "City" }, Column(bl.getModelById("2"), "ModelName"));
        Assert.Equal("1", bl.CarModelCount("2"));
    }

    [Fact]
    public void Features()
    {
        Assert.Equal(new[] { "AC", "GPS" }, Column(bl.featureCollection("0"), "Feature"));
        Assert.Equal(new[] { "GPS" }, Column(bl.getFeatureById("2"), "Feature"));
        Assert.Equal("2", bl.carfeaturecount("1"));
    }

    [Fact]
    public void AdministratorLogin()
    {
        Assert.True(bl.checkLogin("admin@mail.example", "secret"));
        Assert.False(bl.checkLogin("admin@mail.example", "wrong"));
    }

    [Fact]
    public void AdministratorAccountAndPassword()
    {
        Assert.Equal(new[] { "One" }, Column(bl.getAccountDetail("0", "admin@mail.example"), "LName"));
        Assert.Equal(new[] { "secret" }, Column(bl.getPassword("admin@mail.example"), "Password"));
    }

    [Fact]
    public void MultiOperationInsertsUpdatesAndDeletes()
    {
        // Each call fills all six keys, with "" for the keys its operation type does not use, and
        // returns the count of affected rows.
        Func<string, string, string, string, int> run = (type, values, update, condition) => bl.MultiOperation(new Hashtable {
            { "OPTYPE", type }, { "TABLENAME", "tblMap" }, { "COLNAME", "State, Place, Latitude, Longitude" },
            { "COLVALUE", values }, { "UPDATEVALUE", update }, { "CONDITION", condition } });
        // The + inside the quoted Place has to come back unchanged in the stored text.
        Assert.Equal(1, run("I", "'Sikkim', '+91 98 Gangtok', '27.33', '88.61'", "", ""));
        Assert.Equal(new[] { "+91 98 Gangtok" }, Column(bl.getMapdata("Sikkim"), "Place"));
        Assert.Equal(1, run("U", "", "Place = 'Pelling'", "State = 'Sikkim'"));
        Assert.Equal(new[] { "Pelling" }, Column(bl.getMapdata("Sikkim"), "Place"));
        // An empty condition updates every tblMap row, here the Sikkim row and the Goa row, so 2.
        Assert.Equal(2, run("U", "", "Latitude = '0'", ""));
        Assert.Equal(1, run("D", "", "", "State = 'Sikkim'"));
        // With the Sikkim row gone, an empty condition deletes the one row left, Goa, which the
        // next line confirms.
        Assert.Equal(1, run("D", "", "", ""));
        Assert.Equal(0, bl.getMapdata("Goa").Rows.Count);
        run("I", "'Goa', 'Panaji', '15.49', '73.82'", "", "");
    }

    [Fact]
    public void CheckDuplicate()
    {
        // The lowercase 'goa' still finds Goa, so the duplicate check ignores case.
        Assert.True(bl.checkduplicate("tblState", "StateName = 'goa'"));
        Assert.False(bl.checkduplicate("tblState", "StateName = 'Punjab'"));
    }

    [Fact]
    public void LastIdentityOfATable()
    {
        // The state seeded last has id 2, and getIdent returns it as a string.
        Assert.Equal("2", bl.getIdent("tblState"));
    }
}
