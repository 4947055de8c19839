/*
 * xUnit tests for OpenAiApiService.CreateCompletition. One test passes valid arguments and checks
 * only that the completed result is not null. Each other test keeps two arguments at the valid
 * values of that first test and pushes the third out of range, then expects
 * ArgumentOutOfRangeException. Every test blocks on the returned task with Wait so the synchronous
 * test method sees the outcome.
 */
using AldaVel.Data;

namespace UnitTests;

public class UnitTest1
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own service
    /// object.
    /// </summary>
    private OpenAiApiService openAiApiService = new OpenAiApiService();
    [Fact]
    public void TestIfApiRespodsToCorrectInput()
    {
        //setup
        string inputText = "Ahoj světe";
        int responseCount = 100;
        float creativity = 0.5f;
        
        //act
        var task = openAiApiService.CreateCompletition(inputText, responseCount, creativity);
        // Wait blocks until the call finishes; if the task faults, Wait throws an
        // AggregateException and the test fails before the assert.
        task.Wait();
        var result = task.Result;
        
        //assert
        Assert.True(result != null); 
    }

    //out of range tests
    [Fact]
    public void TestOutOfRangeInputTextLength()
    {
        //setup
        string inputText = "12345123456789106781234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910123456789101234567891012345678910910";
        // Response count and creativity match the passing test, so only the text length can cause
        // the exception.
        int responseCount = 100;
        float creativity = 0.5f;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        // ThrowsAsync returns a task that carries the assertion result; without this Wait, a
        // missing or wrong exception would go unobserved and the test would pass anyway.
        t.Wait();
    }
    
    [Fact]
    public void TestOutOfRangeInputNullText()
    {
        //setup
        string? inputText = null;
        // ThrowsAsync needs this exact exception type, so a null argument rejected with
        // ArgumentNullException would fail this test.
        int responseCount = 100;
        float creativity = 0.5f;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        t.Wait();
    }
    
    [Fact]
    public void TestOutOfRangeInputCreativityMax()
    {
        //setup
        string inputText = "Ahoj světe";
        int responseCount = 100;
        // 15 lies far above the 0.5 used in the passing test and is expected to be rejected.
        float creativity = 15;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        t.Wait();
    }
    
    [Fact]
    public void TestOutOfRangeInputCreativityLeast()
    {
        //setup
        string inputText = "Ahoj světe";
        int responseCount = 100;
        // -15 checks the lower bound of creativity.
        float creativity = -15;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        t.Wait();
    }
    
    [Fact]
    public void TestOutOfRangeInputResponseCountMax()
    {
        //setup
        string inputText = "Ahoj světe";
        // 10000 is a hundred times the 100 accepted by the passing test.
        int responseCount = 10000;
        float creativity = 0.5f;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        t.Wait();
    }
    
    [Fact]
    public void TestOutOfRangeInputResponseCountLeast()
    {
        //setup
        string inputText = "Ahoj světe";
        // A negative count such as -100 is expected to be rejected.
        int responseCount = -100;
        float creativity = 0.5f;
        
        //act
        var t = Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => openAiApiService.CreateCompletition(inputText, responseCount, creativity));
        // The assertion task must be awaited here as in the other range tests.
        t.Wait();
    }

}
