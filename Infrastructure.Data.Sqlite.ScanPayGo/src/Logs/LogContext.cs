/*
 * Stores and reads application log entries in the shared SQLite database. An exception is
 * flattened into one Error entry before saving, and each write is saved at once.
 */
using MelriVik.Omni.Domain.DataModel.Base.Log;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Infrastructure.Data.Sqlite.ScanPayGo.Logs
{
    public class LogContext : Base.BaseDataContext
    {
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Entity<Log>();
        }

        private async Task SaveLog(Log log)
        {
            await Logs.AddAsync(log);
            await SaveChangesAsync();
        }

        public async Task Log(Exception ex)
        {
            var message = ex.Message;
            var stacktrace = ex.StackTrace;
            // Walks the inner exception chain, appending each message and stack trace on a new
            // line; an exception "A" wrapping an inner "B" gives the message "A", a newline, then
            // "B".
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                message += Environment.NewLine + ex.Message;
                stacktrace += Environment.NewLine + ex.StackTrace;
            }

            var log = new Log
            {
                Message = message,
                Stacktrace = stacktrace,
                LogLevel = LogLevel.Error
            };
            await SaveLog(log);
        }

        public async Task Log(Log log)
        {
            await SaveLog(log);
        }

        public Task<List<Log>> GetLogs()
        {
            return Logs.ToListAsync();
        }

        public async Task DeleteLogs()
        {
            // Enumerating Logs loads every row so each is tracked as deleted, and the single save
            // then removes all of them.
            RemoveRange(Logs);
            await SaveChangesAsync();
        }
    }
}
