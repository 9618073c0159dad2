/*
 * Provides one-time setup for every test class that derives from it. The static constructor starts
 * StandIns with a fresh mail folder and then seeds the database through DataAccessLayer before any
 * derived test runs. Parallel test execution is turned off for the whole assembly, because all
 * tests share this folder and data and the file-count checks in MailTests would break if sends
 * overlapped.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the stand-ins once for the test run, with the test data in the database.</summary>
public abstract class StandInTest
{
    /// <summary>
    /// A new GUID for each process gives a folder path that earlier runs have not used, so the
    /// files the tests see come only from the current run.
    /// </summary>
    protected static readonly string MailFolder = Path.Combine(Path.GetTempPath(), "CarRentalMail-" + Guid.NewGuid());

    /// <summary>
    /// The runtime runs a static constructor once, before MailFolder is first read or a derived
    /// class is first created.
    /// </summary>
    static StandInTest()
    {
        // StandIns receives the same folder that MailTests reads delivered messages from.
        StandIns.Start(MailFolder);
        // The numeric foreign keys assume that the rows get ids 1, 2, 3 in insert order. For
        // example, Panaji's fkStateId of 1 points to Goa. The third car is marked deleted, the
        // bookings cover statuses 0, 1 and 2, and the two payments are Completed and Pending.
        new DataAccessLayer().ExecuteNonquery(@"
insert into tblState(StateName) values('Goa');
insert into tblState(StateName) values('Kerala');
insert into tblCity(CityName, fkStateId) values('Panaji', 1);
insert into tblCity(CityName, fkStateId) values('Margao', 1);
insert into tblMap(State, Place, Latitude, Longitude) values('Goa', 'Panaji', '15.49', '73.82');
insert into tblCarType(CarType) values('SUV');
insert into tblCarType(CarType) values('Sedan');
insert into tblCarModel(ModelName) values('Innova');
insert into tblCarModel(ModelName) values('City');
insert into tblFeature(Feature) values('AC');
insert into tblFeature(Feature) values('GPS');
insert into tblCar(PlateNumber, fkCarTypeId, fkModelId, fkCityId) values('GA-01-1111', 1, 1, 1);
insert into tblCar(PlateNumber, fkCarTypeId, fkModelId, fkCityId) values('GA-01-2222', 2, 2, 1);
insert into tblCar(PlateNumber, fkCarTypeId, fkModelId, fkCityId, IsDeleted) values('GA-02-3333', 1, 2, 2, 1);
insert into tblCarFeatureDetail(fkCarId, fkFeatureId) values(1, 1);
insert into tblCarFeatureDetail(fkCarId, fkFeatureId) values(2, 1);
insert into tblCustomer(FName, EmailId, MobileNo) values('Asha', 'asha@mail.example', '+91 9800000001');
insert into tblCustomer(FName, EmailId, MobileNo) values('Ravi', 'ravi@mail.example', '+91 9800000002');
insert into tblAdmin(FName, LName, EmailId, MobileNo, Password) values('Admin', 'One', 'admin@mail.example', '9800000000', 'secret');
insert into tblBooking(fkCustomerId, fkCarId, BookingDate, PickupDate, DropDate, Status) values(1, 1, '2026-12-01', '10/12/2026', '15/12/2026', 1);
insert into tblBooking(fkCustomerId, fkCarId, BookingDate, PickupDate, DropDate, Status) values(2, 2, '2026-12-02', '20/12/2026', '22/12/2026', 2);
insert into tblBooking(fkCustomerId, fkCarId, BookingDate, PickupDate, DropDate, Status) values(2, 1, '2026-12-03', '01/01/2027', '03/01/2027', 0);
insert into tblPayment(pkTransactionId, fkBookingId, TransactionStatus) values('TXN1', 1, 'Completed');
insert into tblPayment(pkTransactionId, fkBookingId, TransactionStatus) values('TXN2', 2, 'Pending');");
    }
}
