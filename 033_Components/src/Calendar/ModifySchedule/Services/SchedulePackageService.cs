/*
 * Turns a ModifyScheduleInteraction into a SchedulePackage that holds the schedule to edit and
 * records whether it is new and non-recurrent. Returns null when a new schedule cannot be built or
 * no free schedule index remains.
 */
namespace Components.Calendar.ModifySchedule.Services
{
    using System;

    using Components.Api.Models;
    using Components.Framework.AtsApiIntegration;
    using Components.Framework.AtsApiIntegration.Extensions;
    using Components.Framework.Infrastructure;

    internal sealed class SchedulePackageService : ISchedulePackageService
    {
        private readonly IMinetecApiService apiService;

        public SchedulePackageService(IMinetecApiService apiService)
        {
            this.apiService = apiService;
        }

        public SchedulePackage FromInteraction(ModifyScheduleInteraction interaction)
        {
            Guard.Argument.IsNotNull(interaction);

            Schedule schedule;
            // A new schedule is used as given, while an existing one is edited through the result
            // of Copy.
            if (interaction.IsNew)
            {
                schedule = interaction.Schedule;
            }
            else
            {
                schedule = interaction.Schedule.Copy();
            }

            if (interaction.IsNew)
            {
                if (interaction.Schedule == null)
                {
                    schedule = this.apiService.BuildNewSchedule();

                    if (schedule == null)
                    {
                        return null;
                    }
                }
                else
                {
                    // A supplied new schedule keeps its contents but takes the next free index
                    // from the API.
                    var scheduleId = this.apiService.GetEmptyScheduleIndex();
                    if (!scheduleId.HasValue)
                    {
                        return null;
                    }

                    schedule.Index = scheduleId.Value;
                }

                // Dates are applied only when both are given; a start or end on its own is
                // ignored.
                if (interaction.StartDate != null && interaction.EndDate != null)
                {
                    schedule.Start = interaction.StartDate.Value;
                    schedule.End = interaction.EndDate.Value;
                }
            }

            if (schedule == null)
            {
                return null;
            }

            var result = new SchedulePackage(schedule, interaction.IsNew);

            if (interaction.IsNew 
                && interaction.StartDate != null)
            {
                // A new schedule with a start date counts as non-recurrent when start equals end,
                // so a null end gives false. In every other case the schedule itself decides.
                result.IsNonRecurrent = interaction.StartDate == interaction.EndDate;
            }
            else
            {
                result.IsNonRecurrent = schedule.IsNonRecurrent();
            }

            return result;
        }
    }
}
