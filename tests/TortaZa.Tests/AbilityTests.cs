using System.Collections.Generic;
using TortaZa.Model.HostApplications;
using Quadalor_Common.Models.Corrections;
using Xunit;

namespace TortaZa.Tests
{
    public class AbilityTests
    {
        [Fact]
        public void GetAbilityTakesTheFirstAbilityOfEachCheckedType()
        {
            List<MistakeTypeModel> types = new List<MistakeTypeModel>
            {
                new MistakeTypeModel
                {
                    IsChecked = null,
                    list = new List<MistakeTypeModel>
                    {
                        new MistakeTypeModel { IsChecked = true, ability_ids = new List<int> { 101, 109 } },
                        new MistakeTypeModel { IsChecked = false, ability_ids = new List<int> { 102 } }
                    }
                },
                new MistakeTypeModel
                {
                    IsChecked = false,
                    list = new List<MistakeTypeModel> { new MistakeTypeModel { IsChecked = true, ability_ids = new List<int> { 201 } } }
                }
            };

            Assert.Equal("101", DocumentAssembly.GetAbility(types));
        }
    }
}
