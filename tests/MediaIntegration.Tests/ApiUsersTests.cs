/*
 * Checks how ModelRepository loads and saves API users against a test database seeded with
 * TestDatabase.API_USERS. Each test loads with LoadDataAsync, whose third item is the list of API
 * users. It then changes the models and their ModelState the way the view models do, saves the
 * list with SaveDataAsync and loads again to compare. Some tests also read columns straight from
 * the database through Scalar. Between them the tests cover inserting new rows, updating modified
 * ones, marking deleted ones, and saving child rows under a user left Unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using D23API.Base;
using MediaIntegration.BL;
using MediaIntegration.BL.Models;
using MediaIntegration.Utils;
using Solrovan;
using Xunit;

namespace MediaIntegration.Tests
{
    public class ApiUsersTests
    {
        [Fact]
        public async Task ListLoadsNetworksUsersAndApiUsersThatAreNotDeleted()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);

            // LoadDataAsync gives a tuple: the networks with their schedules and tariff scales,
            // the host users, and the API users.
            var (networks, users, api_users) = await new ModelRepository(db.ConnectionString).LoadDataAsync();

            var north = networks.Single(x => x.Id == 1);
            // Schedules and tariff scales are matched to their network; they are sorted here
            // because the test does not rely on the order they load in.
            Assert.Equal(new[] { "Evening", "Morning" }, north.Schedules.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(new[] { "Base", "Prime" }, north.TariffScales.Select(x => x.Name).OrderBy(x => x));
            var south = networks.Single(x => x.Id == 2);
            Assert.Equal("Night", Assert.Single(south.Schedules).Name);
            // A network with no tariff scales gets an empty list, since Assert.Empty would throw
            // on null.
            Assert.Empty(south.TariffScales);
            // LoginWithName is the login followed by the full name in brackets.
            Assert.Equal(new[] { "ivan (Ivan Petrov)", "olga (Olga Sidorova)" }, users.Select(x => x.LoginWithName));

            // Only user 100 loads from the seed; the delete test below shows that deleted API
            // users are left out.
            var user = Assert.Single(api_users);
            Assert.Equal((100, "Radio", "Site", "key-1", 1, ApiUserType.MediaBox, true),
                (user.Id, user.Name, user.Details, user.ApiKey, user.NetworkId, user.Type, user.CanReadAnyPh));
            // Each API user carries its covenantee: here id 40, for host user 5, named
            // ExtApiUser__ followed by the API user's name.
            Assert.Equal((40, 5, "ExtApiUser__Radio"), (user.Covenantee.Id, user.Covenantee.UserId, user.Covenantee.Name));
            Assert.Equal(new[] { ("Ads", MediaType.Commercial), ("Songs", MediaType.Music) },
                user.ApiUserCategories.Select(x => (x.Category.Name, x.Category.Type)));
            // Schedules load in the order Morning, then Evening, and the schedule test below
            // relies on that when it edits index 0.
            Assert.Equal(new[] { ("Morning", "Base"), ("Evening", "Base") },
                user.ApiUserSchedules.Select(x => (x.Schedule.Name, x.TariffScale.Name)));
            Assert.Equal(900, Assert.Single(user.ApiUserPlayBlocks).PlayBlockId);
            Assert.Equal(new[] { ("P1", true), ("P2", false) }, user.Players.Select(x => (x.ExtPlayerId, x.IsBase)));
            // The config comes back parsed, with AllowedBlocks set to OnlyLinked for this user.
            Assert.Equal(AllowedBlocks.OnlyLinked, user.Config.AllowedBlocks);
            // Freshly loaded schedules are Unchanged, which is the state the save tests start
            // from.
            Assert.All(user.ApiUserSchedules, x => Assert.Equal(ModelStateEnum.Unchanged, x.ModelState));
        }

        [Fact]
        public async Task AddSavesNewApiUserWithCovenanteeScheduleCategoryAndAllowedBlock()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);
            // The user, its covenantee and every child row are marked New so that the save inserts
            // them; ApiKeyGenerator supplies a fresh key.
            var user = new ApiUser
            {
                ModelState = ModelStateEnum.New,
                Name = "Shop",
                ApiKey = ApiKeyGenerator.Generate(),
                NetworkId = 1,
                Type = ApiUserType.GetRadio,
                Covenantee = new Covenantee { UserId = 6, ModelState = ModelStateEnum.New }
            };
            // Only ids are set: schedule 11 and tariff scale 31 load back as Evening and Prime.
            user.ApiUserSchedules.Add(new ApiUserSchedule { ModelState = ModelStateEnum.New, Schedule = new Schedule { Id = 11 }, TariffScale = new TariffScale { Id = 31 } });
            // GetPhCategory looks up the category in the host database; here it finds Ads, with id
            // 50.
            user.ApiUserCategories.Add(new ApiUserCategory { ModelState = ModelStateEnum.New, Category = repository.GetPhCategory(1, MediaType.Commercial, "Ads") });
            user.ApiUserPlayBlocks.Add(new ApiUserPlayBlock { ModelState = ModelStateEnum.New, PlayBlockId = 901 });

            await repository.SaveDataAsync(new[] { user });

            var saved = (await repository.LoadDataAsync()).Item3.Single(x => x.Name == "Shop");
            Assert.Equal((user.ApiKey, 1, ApiUserType.GetRadio), (saved.ApiKey, saved.NetworkId, saved.Type));
            // Name was never set on the new covenantee, and it loads back as ExtApiUser__ followed
            // by the Russian for API user, not as ExtApiUser__Shop.
            Assert.Equal((6, "ExtApiUser__Пользователь API"), (saved.Covenantee.UserId, saved.Covenantee.Name));
            Assert.Equal(("Evening", "Prime"), saved.ApiUserSchedules.Select(x => (x.Schedule.Name, x.TariffScale.Name)).Single());
            Assert.Equal(50, saved.ApiUserCategories.Single().Category.Id);
            // The category id is also written to the phCategoryId column of the ApiUsers row,
            // which Scalar checks directly.
            Assert.Equal(50, db.Scalar("SELECT phCategoryId FROM ApiUsers WHERE name = 'Shop'"));
            Assert.Equal(901, saved.ApiUserPlayBlocks.Single().PlayBlockId);
            // AllowedBlocks was never set and comes back as AllMedia, even though a play block was
            // linked.
            Assert.Equal(AllowedBlocks.AllMedia, saved.Config.AllowedBlocks);
        }

        [Fact]
        public async Task EditSavesChangedFieldsCovenanteeNameAndBasePlayer()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);
            var user = (await repository.LoadDataAsync()).Item3.Single();
            user.Covenantee.SetModelState(ModelStateEnum.Unchanged, false); // as the view model of a loaded user holds it

            user.Name = "Radio 2";
            user.Details = "Moved";
            user.Type = ApiUserType.AdOne;
            user.ApiKey = "key-3";
            user.CanReadAnyPh = false;
            user.Config.ApiConfig.DaysLimit = 30;
            user.Config.AllowedBlocks = AllowedBlocks.All;
            user.Covenantee.Name = "ExtApiUser__Radio 2";
            // MapBasePlayerWithModelState makes Players[1] (P2) the base player in place of P1,
            // and its result is copied into a new list.
            user.Players = user.Players.MapBasePlayerWithModelState(user.Players[1]).ToList();
            // The user is marked Modified after all the edits, and with notification, so that the
            // save updates its row.
            user.SetModelState(ModelStateEnum.Modified);
            await repository.SaveDataAsync(new[] { user });

            var saved = (await repository.LoadDataAsync()).Item3.Single();
            Assert.Equal(("Radio 2", "Moved", ApiUserType.AdOne, "key-3", false),
                (saved.Name, saved.Details, saved.Type, saved.ApiKey, saved.CanReadAnyPh));
            // The Config changes, made in place, are saved together with the user row.
            Assert.Equal((30, AllowedBlocks.All), (saved.Config.ApiConfig.DaysLimit, saved.Config.AllowedBlocks));
            Assert.Equal("ExtApiUser__Radio 2", saved.Covenantee.Name);
            // The base flag moved from P1 to P2, and the save wrote it for both players.
            Assert.Equal(new[] { ("P1", false), ("P2", true) }, saved.Players.Select(x => (x.ExtPlayerId, x.IsBase)));
        }

        [Fact]
        public async Task DeleteMarksApiUserDeletedSoItNoLongerLoads()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);
            var user = (await repository.LoadDataAsync()).Item3.Single();

            // A loaded user is marked deleted. The save keeps its row and sets the deleted column,
            // and LoadDataAsync then leaves it out.
            user.SetDeletedOrDetachedState();
            await repository.SaveDataAsync(new[] { user });

            Assert.Equal(1, db.Scalar("SELECT deleted FROM ApiUsers WHERE id = 100"));
            Assert.Empty((await repository.LoadDataAsync()).Item3);
        }

        [Fact]
        public async Task SchedulesSaveChangedTariffScaleAndDeletedSchedule()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);
            var user = (await repository.LoadDataAsync()).Item3.Single();
            user.ModelState = ModelStateEnum.Unchanged; // as the view model of a loaded user hands it on

            // Index 0 is Morning in the loaded order, and only its tariff scale changes, from Base
            // to Prime (id 31).
            user.ApiUserSchedules[0].TariffScale = new TariffScale { Id = 31 };
            // notify is false, so no ModelStateChanged is raised and the user stays Unchanged; the
            // save must still write this child row.
            user.ApiUserSchedules[0].SetModelState(ModelStateEnum.Modified, false);
            // Evening, the other schedule, is dropped, so after the save only Morning with Prime
            // remains.
            user.ApiUserSchedules[1].SetDeletedOrDetachedState();
            await repository.SaveDataAsync(new[] { user });

            var saved = (await repository.LoadDataAsync()).Item3.Single();
            Assert.Equal(("Morning", "Prime"), saved.ApiUserSchedules.Select(x => (x.Schedule.Name, x.TariffScale.Name)).Single());
        }

        [Fact]
        public void CategoryIsFoundByAttributeTypeAndName()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);

            // The category is looked up by attribute 1, media type and name, synchronously.
            var category = repository.GetPhCategory(1, MediaType.Commercial, "Ads");

            Assert.Equal((50, "Ads", MediaType.Commercial), (category.Id, category.Name, category.Type));
            // The same name under another media type, or an unknown name, gives null rather than
            // an exception.
            Assert.Null(repository.GetPhCategory(1, MediaType.Music, "Ads"));
            Assert.Null(repository.GetPhCategory(1, MediaType.Commercial, "Unknown"));
        }

        [Fact]
        public async Task SaveSkipsUserAddedThenDeletedAndKeepsNewRowsEditedBeforeSaving()
        {
            using var db = new TestDatabase(TestDatabase.API_USERS);
            var repository = new ModelRepository(db.ConnectionString);
            var user = (await repository.LoadDataAsync()).Item3.Single();
            // The user is Unchanged, so its new schedule is the only change it has to save.
            user.ModelState = ModelStateEnum.Unchanged;
            // A draft user that is added and then deleted before any save must not reach the
            // database.
            var added = new ApiUser { ModelState = ModelStateEnum.New, Name = "Draft", ApiKey = "key-4", Covenantee = new Covenantee { UserId = 6 } };
            added.SetDeletedOrDetachedState();
            // The new schedule is edited after being added: its tariff goes from 30 to 31, and it
            // is asked to become Modified.
            var schedule = new ApiUserSchedule { ModelState = ModelStateEnum.New, Schedule = new Schedule { Id = 10 }, TariffScale = new TariffScale { Id = 30 } };
            user.ApiUserSchedules.Add(schedule);
            schedule.TariffScale = new TariffScale { Id = 31 };
            schedule.SetModelState(ModelStateEnum.Modified, false);

            // The draft comes first in the list, so skipping it must not stop the save of the user
            // after it.
            await repository.SaveDataAsync(new[] { added, user });

            // After the save, the never-saved draft is Detached and no ApiUsers row carries its
            // name.
            Assert.Equal(ModelStateEnum.Detached, added.ModelState);
            Assert.Equal(0, db.Scalar("SELECT COUNT(*) FROM ApiUsers WHERE name = 'Draft'"));
            // The schedule row was inserted with the edited tariff 31, so being asked to become
            // Modified did not turn the insert into an update.
            Assert.Equal(1, db.Scalar("SELECT COUNT(*) FROM ApiUser_Schedules WHERE apiUserId = 100 AND scheduleId = 10 AND tariffScaleId = 31"));
        }
    }
}
