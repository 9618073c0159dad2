// The library in use, as a page's code-behind calls it: adds a state, a city, a car type, a model and a car,
// lists the free cars of that city on a date, and sends a contact-us mail. Start the stand-ins first (README).
using System;
using System.Collections;
using System.Data;

static class Program
{
    static readonly BusinessLayer bl = new BusinessLayer();

    /// <summary>Inserts the row unless one that meets condition is there; returns the table's last identity.</summary>
    static string Add(string table, string condition, string columns, string values)
    {
        bool duplicate = bl.checkduplicate(table, condition);
        Console.WriteLine(table + ": checkduplicate " + duplicate);
        if (!duplicate)
            Console.WriteLine(table + ": MultiOperation " + bl.MultiOperation(new Hashtable {
                { "OPTYPE", "I" }, { "TABLENAME", table }, { "COLNAME", columns }, { "COLVALUE", values } }));
        string id = bl.getIdent(table);
        Console.WriteLine(table + ": getIdent " + id);
        return id;
    }

    static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: mono Example.exe dd/mm/yyyy");
            return;
        }
        string state = Add("tblState", "StateName = 'Goa'", "StateName", "'Goa'");
        string city = Add("tblCity", "CityName = 'Panaji'", "CityName, fkStateId", "'Panaji', " + state);
        string type = Add("tblCarType", "CarType = 'SUV'", "CarType", "'SUV'");
        string model = Add("tblCarModel", "ModelName = 'Innova'", "ModelName", "'Innova'");
        Add("tblCar", "PlateNumber = 'GA-01-1111'", "PlateNumber, fkCarTypeId, fkModelId, fkCityId",
            "'GA-01-1111', " + type + ", " + model + ", " + city);
        Console.WriteLine("searchCarByDate, free cars of Panaji on " + args[0] + ":");
        foreach (DataRow car in bl.searchCarByDate(args[0], city, "0").Rows)
            Console.WriteLine("  " + car["PlateNumber"] + " " + car["ModelName"] + " " + car["CarType"]);
        Console.WriteLine("contactusmail: " + bl.contactusmail("Asha", "A car in Panaji", "asha@mail.example", "+91 9800000001",
                                                              "Is an SUV free on " + args[0] + "?"));
    }
}
