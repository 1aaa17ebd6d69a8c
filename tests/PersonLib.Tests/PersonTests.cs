/*
 * Checks the person view models from GetDatas and RelayCommand: the five seeded names and totals,
 * which change notifications an edit raises, the per-property error messages for negative numbers,
 * and how a command follows its predicate.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PersonLib;
using Xunit;

namespace PersonLib.Tests {
    public class PersonTests {
        [Fact]
        public void GetPersonsGivesFiveNamedPersonsWithTheirTotal() {
            var persons = new GetDatas().GetPersons();
            Assert.Equal(new[] { "小白 1", "小白 2", "小白 3", "小白 4", "小白 5" }, persons.Select(p => p.Name));
            // Every seeded person has the same total, compared to six decimal places to absorb
            // floating-point rounding.
            Assert.All(persons, p => Assert.Equal(24819.502, p.Total, 6));
        }

        [Fact]
        public void EditingANumberRaisesItAndTotalButANameRaisesNoTotal() {
            var person = new GetDatas().GetPersons()[0];
            var raised = new List<string>();
            ((INotifyPropertyChanged)person).PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            person.Wage = 5000.0;
            // Sorting first means the test does not depend on whether Total or Wage is raised
            // first.
            Assert.Equal(new[] { "Total", "Wage" }, raised.OrderBy(name => name));
            // The expected total is 299.502 from the other contributions plus five times the new
            // wage, which gives 25299.502.
            Assert.Equal(299.502 + 5 * 5000.0, person.Total, 6);

            raised.Clear();
            person.Name = "小黑";
            Assert.Equal(new[] { "Name" }, raised);
            // The name edit must reach the wrapped model, not only the view model.
            Assert.Equal("小黑", person.model.Name);
        }

        [Fact]
        public void NegativeNumbersGiveTheirMessageAndValidValuesClearIt() {
            var person = new GetDatas().GetPersons()[0];
            var errors = (IDataErrorInfo)person;

            person.Monthes = -1;
            person.Seniority = -1.0;
            person.Wage = -1.0;
            Assert.Equal("月份只能是大于或等于0的整数！", errors["Monthes"]);
            Assert.Equal("福利必须大于等于0元", errors["Seniority"]);
            Assert.Equal("月工资必须大于或等于0元", errors["Wage"]);

            person.Monthes = 0;
            // An empty string means no error, and clearing Monthes leaves the Seniority message in
            // place.
            Assert.Equal("", errors["Monthes"]);
            Assert.Equal("福利必须大于等于0元", errors["Seniority"]);
        }

        [Fact]
        public void RelayCommandFollowsItsPredicateAndRunsItsAction() {
            object executed = null;
            ICommand command = new RelayCommand(p => p != null, p => executed = p);
            Assert.True(command.CanExecute("x"));
            Assert.False(command.CanExecute(null));
            command.Execute("x");
            Assert.Equal("x", executed);
            // With a null predicate, the command can execute even for a null parameter.
            Assert.True(((ICommand)new RelayCommand(null, p => { })).CanExecute(null));
        }
    }
}
