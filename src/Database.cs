/*
 * Manages a local SQLite store through a connection obtained from a platform service via
 * Xamarin.Forms DependencyService. The constructor creates the EmployeeLogin and PersistSettings
 * tables. Each table is used as a single row with Id 1: the getters return the first row, or
 * insert a default row when the table is empty, and the updaters write with InsertOrReplace. Every
 * method swallows its exceptions. A failed getter returns null, and after CloseDatabase the null
 * connection makes each later call fail inside its own try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace TelreTo
{
    public class Database
    {
        SQLiteConnection _connection;

        public Database()
        {
            try
            {
                // If the platform service or GetConnection throws, _connection stays null and
                // IsOpen reports false. If only CreateTable throws, the connection is kept and
                // IsOpen still reports true.
                _connection = DependencyService.Get<ISQLite>().GetConnection();
                _connection.CreateTable<EmployeeLogin>();
                _connection.CreateTable<PersistSettings>();
            }
            catch (Exception)
            {
            }
        }
        public bool IsOpen()
        {
            // This reports only whether a connection object is held, not whether the tables exist.
            return _connection != null;
        }

        public void CloseDatabase()
        {
            try
            {
                // The field is nulled only when Close succeeds. If Close throws, the old
                // connection reference is kept.
                _connection.Close();
                _connection = null;
            }
            catch { }
        }

        public EmployeeLogin GetLoginInfo()
        {
            try
            {
                var query = from t in _connection.Table<EmployeeLogin>()
                            select t;

                var v = query as IEnumerable<EmployeeLogin>;
                EmployeeLogin item;
                // When the table is empty, the method seeds it, so the first call on a new
                // database writes one row.
                if (v != null && v.Count() > 0)
                {
                    item = v.FirstOrDefault();
                }
                else
                {
                    item = new EmployeeLogin();
                    // The seeded row gets Id 1, the same Id that ClearLoginDetails writes. This
                    // keeps the login table to a single logical record.
                    item.Id = 1;
                    _connection.Insert(item);
                }

                return item;
            }
            catch { }
            // Reached only when a step above threw, for example when the connection is null.
            return null;
        }
        public void UpdateLoginInfo(EmployeeLogin item)
        {
            try
            {
                // Insert-or-replace lets callers save the object returned by GetLoginInfo without
                // checking whether the row already exists.
                _connection.InsertOrReplace(item);
            }
            catch { }
        }
        public void ClearLoginDetails()
        {
            try
            {
                // A fresh EmployeeLogin with Id 1 overwrites the stored row's fields with the new
                // object's defaults. Update changes nothing when no row with that key exists.
                EmployeeLogin item = new EmployeeLogin();
                item.Id = 1;
                _connection.Update(item);
            }
            catch { }
        }

        public PersistSettings GetPersistSettings()
        {
            try
            {
                var query = from t in _connection.Table<PersistSettings>()
                            select t;

                var v = query as IEnumerable<PersistSettings>;
                PersistSettings item;
                if (v != null && v.Count() > 0)
                {
                    item = v.FirstOrDefault();
                }
                else
                {
                    item = new PersistSettings();
                    item.Id = 1;
                    // The seeded settings row starts CalendarDays at 1.
                    item.CalendarDays = 1;
                    _connection.Insert(item);
                }

                return item;
            }
            catch { }
            // Reached only when a step above threw. Callers receive null, not a default object.
            return null;
        }
        public void UpdatePersistSettings(PersistSettings item)
        {
            try
            {
                _connection.InsertOrReplace(item);
            }
            catch { }
        }
    }
}
