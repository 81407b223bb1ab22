// Part of the replacement for MobileData.aspx: clients, their notes and formulas.
using System.Linq;
using System.Xml.Linq;

namespace MobileDataServer
{
    public partial class MobileDataServer
    {
        Client FindClient(string id) => data.Clients.FirstOrDefault(c => c.Id == id) ?? throw new Refusal("Could not find client " + id + ".");

        static XElement ClientRecord(Client c) => Record(("customerid", c.Id), ("firstlast", c.FirstLast), ("firstname", c.First), ("lastname", c.Last),
            ("addr1", c.Address1), ("addr2", c.Address2), ("city", c.City), ("state", c.State), ("zipcode", c.Postal),
            ("homephone", c.HomePhone), ("mobilephone", c.CellPhone), ("email", c.Email));

        string ClientList(Request request)
        {
            string search = request.Param(1);
            return Records(data.Clients.Where(c => Matches(search, c.FirstLast, c.HomePhone, c.CellPhone, c.Email)).Select(ClientRecord));
        }

        string AddClient(Request request)
        {
            var client = new Client
            {
                Id = NewId(), First = request.Text(2), Last = request.Text(3), Address1 = request.Text(4), Address2 = request.Text(5),
                City = request.Text(6), State = request.Text(7), Postal = request.Text(8), HomePhone = request.Text(9),
                CellPhone = request.Text(10), Email = request.Text(11)
            };
            if (client.Last == "")
                throw new Refusal("A last name is required.");
            data.Clients.Add(client);
            return Success(client.Id);
        }

        string UpdateClient(Request request)
        {
            Client client = FindClient(request.Param(11));
            if (request.Text(2) == "")
                throw new Refusal("A last name is required.");
            client.First = request.Text(1);
            client.Last = request.Text(2);
            client.Email = request.Text(3);
            client.HomePhone = request.Text(4);
            client.CellPhone = request.Text(5);
            client.Address1 = request.Text(6);
            client.Address2 = request.Text(7);
            client.City = request.Text(8);
            client.State = request.Text(9);
            client.Postal = request.Text(10);
            return Success(1);
        }

        string NotesList(Request request)
        {
            return Records(FindClient(request.Param(1)).Notes.OrderByDescending(n => n.Day)
                .Select(n => Record(("createdon", DateOf(n.Day).ToString("yyyy-MM-dd")), ("notes", n.Text))));
        }

        string AddClientNote(Request request)
        {
            Client client = FindClient(request.Param(1));
            if (request.Text(2) == "")
                throw new Refusal("The note is empty.");
            client.Notes.Add(new Note { Day = 0, Text = request.Text(2), By = request.Param(3) });
            return Success(1);
        }

        string FormulaList(Request request)
        {
            return Records(FindClient(request.Param(1)).Formulas.OrderByDescending(f => f.Day)
                .Select(f => Record(("servicedate", DateOf(f.Day).ToString("yyyy-MM-dd")), ("description", f.Description), ("formulaspecs", f.Specs))));
        }

        string AddFormula(Request request)
        {
            Client client = FindClient(request.Param(2));
            if (request.Param(1) == "" || request.Param(4) == "")
                throw new Refusal("A formula needs a description and its specification.");
            client.Formulas.Add(new Formula { Day = 0, Description = request.Param(1), Specs = request.Param(4), By = request.Param(3) });
            return Success(1);
        }
    }
}
