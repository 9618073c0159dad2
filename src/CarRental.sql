-- The car rental database: the tables and views that the SQL of BusinessLayer reads.
create table tblState (pkStateId int identity(1,1) primary key, StateName varchar(100), IsDeleted bit default 0);
create table tblCity (pkCityId int identity(1,1) primary key, CityName varchar(100), fkStateId int references tblState(pkStateId), IsDeleted bit default 0);
create table tblMap (pkMapId int identity(1,1) primary key, State varchar(100), Place varchar(200), Latitude varchar(50), Longitude varchar(50));
create table tblCarType (pkCarTypeId int identity(1,1) primary key, CarType varchar(100), IsDeleted bit default 0);
create table tblCarModel (pkModelId int identity(1,1) primary key, ModelName varchar(100), IsDeleted bit default 0);
create table tblFeature (pkFeatureId int identity(1,1) primary key, Feature varchar(100), IsDeleted bit default 0);
create table tblCar (pkCarId int identity(1,1) primary key, PlateNumber varchar(50), fkCarTypeId int references tblCarType(pkCarTypeId),
    fkModelId int references tblCarModel(pkModelId), fkCityId int references tblCity(pkCityId), IsDeleted bit default 0);
create table tblCarFeatureDetail (pkCarFeatureDetailId int identity(1,1) primary key, fkCarId int references tblCar(pkCarId),
    fkFeatureId int references tblFeature(pkFeatureId));
create table tblCustomer (pkCustomerId int identity(1,1) primary key, FName varchar(100), EmailId varchar(100), MobileNo varchar(20));
create table tblAdmin (pkAdminId int identity(1,1) primary key, FName varchar(100), LName varchar(100), EmailId varchar(100),
    MobileNo varchar(20), Password varchar(100), IsDeleted bit default 0);
-- PickupDate and DropDate hold dd/mm/yyyy text; Status 2 is a cancelled booking
create table tblBooking (pkBookingId int identity(1,1) primary key, fkCustomerId int references tblCustomer(pkCustomerId),
    fkCarId int references tblCar(pkCarId), BookingDate date, PickupDate varchar(10), DropDate varchar(10), Status int);
-- TransactionStatus is 'Completed' once paid
create table tblPayment (pkTransactionId varchar(50) primary key, fkBookingId int references tblBooking(pkBookingId), TransactionStatus varchar(50));
GO
create view VWcardetaillist as
select c.pkCarId, c.PlateNumber, m.ModelName, t.CarType, c.fkCityId, ci.CityName, c.IsDeleted
from tblCar c inner join tblCarModel m on c.fkModelId = m.pkModelId inner join tblCarType t on c.fkCarTypeId = t.pkCarTypeId
inner join tblCity ci on c.fkCityId = ci.pkCityId;
GO
create view VWbookingdetaillist as
select b.pkBookingId, b.BookingDate, b.PickupDate, b.DropDate, b.Status, cu.FName, cu.EmailId, cu.MobileNo,
c.pkCarId, c.PlateNumber, p.pkTransactionId, p.TransactionStatus
from tblBooking b inner join tblCustomer cu on b.fkCustomerId = cu.pkCustomerId inner join tblCar c on b.fkCarId = c.pkCarId
left join tblPayment p on p.fkBookingId = b.pkBookingId;
GO
